/*
 * Keeps the state of a column-by-row puzzle board with three stacked sprite layers. Each cell has
 * an int, where zero or less means empty. The lowest layer holds GridElement cells, the mid layer
 * holds renderers that show placed pieces, and the top layer holds transforms handed to
 * GhostManager. Init must run first: it builds every array and cell object, then LoadData rebuilds
 * the board from the comma string that SaveGrid writes to PlayerPrefs. After a piece lands,
 * CheckAllGrid finds full rows and columns through CheckGrid, zeroes them at once, scores them and
 * animates them away, and ResetCell finishes each cell. The BLOCK methods test where a Block's
 * cells fit and rate placements on copies of the grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Vector2 = UnityEngine.Vector2;

public class GridManager : MonoBehaviour
{
    public GameObject gridPrefab;
    public GhostManager grid_Highest_Manager;
    public Transform gridMidTrans;
    
    /// <summary>
    /// Extra gap added per cell index, so a cell sits at x + x * 0.28; for example, column 3 lands
    /// at 3.84 world units.
    /// </summary>
    public float scaleCellSize = 0.28f;
    /// <summary>
    /// Raised when a line clear starts in CheckAllGrid, and lowered by ShowEffectAfter half a
    /// second after the last cleared cell's effect appears.
    /// </summary>
    public bool isClearEffect = false;
    
    /// <summary>
    /// Board width and height. The arrays are sized from these in Init, so they must not change
    /// after Init has run.
    /// </summary>
    public int column = 8;
    public int row = 8;

    /// <summary>
    /// Two snapshots from SaveGidHistory: index 0 is the newest, and index 1 is the one before it.
    /// </summary>
    private List<string> _listHistoryOfGrid = new List<string> {string.Empty, string.Empty};

    [HideInInspector]
    public List<string> _listPosToShowSugestion = new List<string>();

    public Sprite gray_block_sprite;
    
    #region GRID
    /// <summary>
    /// Indexed [column][row]. A value above zero marks a filled cell, and the same value is passed
    /// to SetSpriteId.
    /// </summary>
    private int[][] gridArray;

    /// <summary>
    /// GridElement per cell, used for the IsEmpty flag and the sprite id shared with the matching
    /// mid renderer.
    /// </summary>
    private GridElement[][] grid_Lowest_LayerArray;

    /// <summary>
    /// Renderers whose sprite, scale and alpha are animated when cells fill, clear, gray out or
    /// fade.
    /// </summary>
    private SpriteRenderer[][] grid_Mid_LayerArray;

    public void Init()
    {
        #region INIT ARRAY FOR 2-DIMENSION
        float default_pos_y = 1;
        
        // Both extra layers start at this object's position, so the three cells built for each (x,
        // y) stack exactly.
        grid_Highest_Manager.transform.position = transform.position;  
        gridMidTrans.transform.position = transform.position;
        
        // Every jagged array is outer-indexed by column and inner-indexed by row, matching the
        // [x][y] access used everywhere else.
        gridArray = new int[column][];
        grid_Highest_Manager.gridTransforms = new Transform[column][];
        
        grid_Lowest_LayerArray = new GridElement[column][];
        grid_Mid_LayerArray = new SpriteRenderer[column][];
        
        for (int i = 0; i < column; i++)
        {
            gridArray[i] = new int[row];
            
            grid_Highest_Manager.gridTransforms[i] = new Transform[row];
            
            grid_Lowest_LayerArray[i] = new GridElement[row];
            grid_Mid_LayerArray[i] = new SpriteRenderer[row];

            gridArray[i] = new int[row];
        }
        #endregion
        
       
        float baseScale = 1.055f;
        #region INIT GRID
        for (int x = 0; x < column; x++)
        {
            for (int y = 0; y < row; y++)
            {
                gridArray[x][y] = 0;
                #region Lowest_Layer
                // instantiate dot object with color & grid idx
                GameObject _gridDot = Instantiate(gridPrefab);
                _gridDot.transform.SetParent(transform);
                
                // Lowest layer at depth 4. All three layers use the same x/y formula and differ
                // only in z (4, 3, 2), shifted down by one unit.
                _gridDot.transform.position = new Vector3(x + x * scaleCellSize, y + y * scaleCellSize - default_pos_y, 4);
                _gridDot.transform.localScale = Vector3.one * baseScale;
                _gridDot.GetComponent<GridElement>().Id = new Vector2(x, y);
                _gridDot.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
                _gridDot.SetActive(true);
                grid_Lowest_LayerArray[x][y] =_gridDot.GetComponent<GridElement>();
                #endregion
                #region Mid_Layer
                GameObject _gridDot_Mid = Instantiate(gridPrefab);
                // The mid copy keeps its GridElement disabled and starts inactive; it is only a
                // renderer driven by the lowest cell's SetSpriteId.
                _gridDot_Mid.GetComponent<GridElement>().enabled = false;
                _gridDot_Mid.transform.SetParent(gridMidTrans);
                _gridDot_Mid.transform.position = new Vector3(x + x * scaleCellSize, y + y * scaleCellSize - default_pos_y, 3);
                _gridDot_Mid.transform.localScale = Vector3.one * baseScale;
                grid_Mid_LayerArray[x][y] = _gridDot_Mid.GetComponent<SpriteRenderer>();
                _gridDot_Mid.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
                _gridDot_Mid.SetActive(false);
                #endregion
                #region suggestion_layer
                GameObject _gridDot_2 = Instantiate(gridPrefab);
                _gridDot_2.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, .4f);
                // Top layer, parented under GhostManager at depth 2 and scaled to 0.95; its
                // transforms are exposed through gridTransforms.
                _gridDot_2.transform.SetParent(grid_Highest_Manager.transform);
                _gridDot_2.transform.position = new Vector3(x + x * scaleCellSize, y + y * scaleCellSize - default_pos_y, 2);
                _gridDot_2.transform.localScale = Vector3.one * baseScale * 0.95f;
                _gridDot_2.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1);
                _gridDot_2.GetComponent<GridElement>().Id = new Vector2(x, y);
                grid_Highest_Manager.gridTransforms[x][y] = _gridDot_2.transform;
                #endregion
            }
                
        }
        #endregion
        // Runs only after every cell object exists, because SetGridValueAndFade touches all three
        // arrays.
        LoadData();
    }

    /// <summary>
    /// Serializes the board column by column with a trailing comma. An 8x8 board gives 64 values
    /// and 65 split parts, which still passes LoadData's length check.
    /// </summary>
    public void SaveGidHistory()
    {
        string g = string.Empty;
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                g += GetGridValue(i, j) + ",";
            }
        }

        // Shift before overwrite, so slot 1 keeps the previous snapshot and slot 0 receives this
        // one.
        _listHistoryOfGrid[1] = _listHistoryOfGrid[0];
        _listHistoryOfGrid[0] = g;
    }

    /// <summary>
    /// Coroutine that turns every filled cell's mid sprite gray, one random cell every 0.03 s. A
    /// full 8x8 board takes about 1.9 s, while an empty board ends at once.
    /// </summary>
    public IEnumerator GrayAllBlock()
    {
        List<Vector2> _listBlock = new List<Vector2>();
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                if (GetGridValue(i, j) > 0)
                {
                    _listBlock.Add(new Vector2(i,j));
                }
            }
        }

        while (_listBlock.Count > 0)
        {
            // The int overload of Random.Range excludes its maximum, so the index is always valid
            // for the shrinking list.
            int _rd = UnityEngine.Random.Range(0, _listBlock.Count);
            grid_Mid_LayerArray[(int)_listBlock[_rd].x][(int)_listBlock[_rd].y].sprite = gray_block_sprite;
            _listBlock.RemoveAt(_rd);
            yield return new WaitForSeconds(.03f);
        }
        
       
    }

    /// <summary>
    /// Writes the newest history snapshot as the saved grid and sets the saved bottom blocks to
    /// "1,1,1". It then restarts the game through ResetGame, which is expected to reload from these
    /// keys. The score read before the restart is written back afterwards.
    /// </summary>
    public void RevertGridToHistory()
    {
        PlayerPrefs.SetString(ConstantKey.CURRENT_GAME_GRID, _listHistoryOfGrid[0]);
        PlayerPrefs.SetString(ConstantKey.CURRENT_BOTTOM_BLOCK,"1,1,1");
        PlayerPrefs.Save();
        int _curPoint = GameManager.instance.scoreManager.Score;
        StartCoroutine(GameManager.instance.ResetGame(0, true));
       
        Debug.LogError("_curPoint: " + _curPoint);
        GameManager.instance.scoreManager.Score = _curPoint;
        GameManager.instance.UpdateScore();
        GameManager.instance.controllerManager.ResetController();
    }
    
    /// <summary>
    /// Rebuilds the board from PlayerPrefs, reading values in the same column-major order SaveGrid
    /// writes. With no saved value, Split returns one empty part, the length check fails and the
    /// board stays as Init left it. A non-numeric part makes int.Parse throw.
    /// </summary>
    public void LoadData()
    {
        string _lastSaved_GridValue = PlayerPrefs.GetString(ConstantKey.CURRENT_GAME_GRID, string.Empty);
        string[] _indexArray = _lastSaved_GridValue.Split(',');
        if (_indexArray.Length < column * row) return;
        int _i = 0;
        for (int x = 0; x < column; x++)
        {
            for (int y = 0; y < row; y++)
            {
                SetGridValueAndFade(x,y, int.Parse(_indexArray[_i]));
                _i++;
            }
        }
    }

    /// <summary>
    /// Total number of cells; 64 with the default 8x8 size.
    /// </summary>
    public int GetGridCount()
    {
        return column * row;
    }
    
    /// <summary>
    /// Get an array int the grid
    /// </summary>
    /// <returns>
    /// The grid value
    /// </returns>
    public int[][] GetAllGrid()
    {
        // Returns the live array, not a copy, so callers that write into it change the board
        // without updating any layer.
        return gridArray;
    }
    
    public int GetGridValue(int _column, int _row)
    {
        return gridArray[_column][_row];
    }

    /// <summary>
    /// Sets a cell's value and visuals together. A filled cell pops in from scale 0: three tweens
    /// created at once and staggered by delay reach 0.9 at 0.09 s, shrink to 0.8 by 0.27 s and
    /// settle at 1 by 0.47 s.
    /// </summary>
    public void SetGridValueAt(int _column, int _row, int _value)
    {
        gridArray[_column][_row] = _value;
        if (_value > 0)
        {
            grid_Lowest_LayerArray[_column][_row].IsEmpty = false;
        }
        else
        {
            grid_Lowest_LayerArray[_column][_row].IsEmpty = true;
           
        }
        // The lowest GridElement applies the sprite to the mid renderer passed in, so the two
        // layers stay paired per cell.
        grid_Lowest_LayerArray[_column][_row].SetSpriteId(_value,grid_Mid_LayerArray[_column][_row]);
        
        if (_value > 0)
        {
            
            grid_Mid_LayerArray[_column][_row].transform.localScale = Vector3.zero;
            grid_Mid_LayerArray[_column][_row].transform.DOScale(Vector3.one * .9f, .001f).SetDelay(0.09f);
            grid_Mid_LayerArray[_column][_row].transform.DOScale(Vector3.one * .8f, .09f).SetDelay(0.18f);
            grid_Mid_LayerArray[_column][_row].transform.DOScale(Vector3.one * 1f, .2f).SetDelay(0.27f);
        }
        else
        {
            grid_Mid_LayerArray[_column][_row].transform.localScale = Vector3.one;
        }
        
    }
    
    /// <summary>
    /// Like SetGridValueAt, but a filled cell fades in instead of popping. The delay is 0.05 *
    /// ((column - x) + (row - y)): on 8x8, cell (7,7) starts at 0.1 s and cell (0,0) at 0.8 s, so
    /// the wave runs from the high-index corner toward (0,0).
    /// </summary>
    public void SetGridValueAndFade(int _column, int _row, int _value)
    {
        gridArray[_column][_row] = _value;
        
        if (_value > 0)
        {
            grid_Lowest_LayerArray[_column][_row].IsEmpty = false;
        }
        else
        {
            grid_Lowest_LayerArray[_column][_row].IsEmpty = true;
           
        }
        grid_Lowest_LayerArray[_column][_row].SetSpriteId(_value,grid_Mid_LayerArray[_column][_row]);
        
        if (_value > 0)
        {
            grid_Mid_LayerArray[_column][_row].GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
            grid_Mid_LayerArray[_column][_row].transform.localScale = Vector3.one;
            grid_Mid_LayerArray[_column][_row].GetComponent<SpriteRenderer>().DOFade(1,.5f).SetDelay(0.05f * ((column-_column) + (row-_row)));
        }
        else
        {
            grid_Mid_LayerArray[_column][_row].transform.localScale = Vector3.one;
        }
        
    }
    
    /// <summary>
    /// Returns the [column, row] pair of every cell in each completely filled column. The count is
    /// always a multiple of row; for example, two full 8-high columns give 16 pairs.
    /// </summary>
    public List<int[]> CheckGridColumn(int[][] _grid)
    {
        List<int[]> _clearedCells = new List<int[]>();
        List<int[]> _singleColumn = new List<int[]>();

        for (int _column = 0; _column < column; _column++)
        {
            bool _gotASingleColumn = true;

            for (int _row = 0; _row < row; _row++)
            {
                // A single zero disqualifies the column. The pairs gathered before the break are
                // discarded by the Clear below.
                if (_grid[_column][_row] == 0)
                {
                    _gotASingleColumn = false;
                    break;
                }

                _singleColumn.Add(new int[2] {_column, _row});
            }

            if (_gotASingleColumn)
            {
                foreach (int[] _index in _singleColumn)
                {
                    _clearedCells.Add(_index);
                }
            }

            _singleColumn.Clear();
        }
        return _clearedCells;
    }
    
    
    
    /// <summary>
    /// Row counterpart of CheckGridColumn; the count is always a multiple of column.
    /// </summary>
    public List<int[]> CheckGridRow(int[][] _grid)
    {
        List<int[]> _clearedCells = new List<int[]>();
        List<int[]> _singleRow = new List<int[]>();

        for (int _row = 0; _row < row; _row++)
        {
            bool _gotASingleRow = true;

            for (int _column = 0; _column < column; _column++)
            {
                if (_grid[_column][_row] == 0)
                {
                    _gotASingleRow = false;
                    break;
                }

                _singleRow.Add(new int[2] {_column, _row});
            }

            if (_gotASingleRow)
            {
                foreach (int[] _index in _singleRow)
                {
                    _clearedCells.Add(_index);
                }
            }

            _singleRow.Clear();
        }
        return _clearedCells;
    }

    /// <summary>
    /// Clears every full row and column on the live board. It returns true if anything cleared and
    /// false, with nothing changed, otherwise. Board values drop to zero immediately, while the
    /// visual reset happens later in each cell's tween callback.
    /// </summary>
    public bool CheckAllGrid(int _spriteId, Vector3 _blockPos)
    {
        int _scoreGain = 0;

        // These counts are in cells, not lines. The bonus step divides them back into line counts.
        int _rowResult = CheckGridRow(gridArray).Count;

        int _columnResult = CheckGridColumn(gridArray).Count;
        

        List<Vector2> _cellsToClear = CheckGrid(gridArray);

        if (_cellsToClear.Count > 0)
        {
            isClearEffect = true;
            GameManager.instance.soundManager.PlayCollectLineSound();
            for (int i = 0; i < _cellsToClear.Count; i++)
            {
                bool _isLastCell = false;
                if (i == _cellsToClear.Count - 1)
                {
                    _isLastCell = true;
                }

                int _col = (int) _cellsToClear[i].x;
                int _row = (int) _cellsToClear[i].y;
                // Data is cleared now, so later checks already see empty cells while the shrink
                // animation is still playing.
                gridArray[_col][_row] = 0;
                grid_Lowest_LayerArray[_col][_row].IsEmpty = true;
                _scoreGain++;
                // Cleared cells take the placed piece's sprite, so the burst effect name built
                // from the sprite matches that piece.
                grid_Mid_LayerArray[_col][_row].sprite = GameManager.instance.spawnManager.spriteArray[_spriteId];
                // Delay grows with distance from the dropped block at 0.1 s per unit, so cells 5
                // units away start 0.5 s later and the clear ripples outward.
                float _t = Vector3.Distance(grid_Mid_LayerArray[_col][_row].transform.position, _blockPos) * .1f;
                StartCoroutine(ShowEffectAfter(grid_Mid_LayerArray[_col][_row].sprite.name,grid_Mid_LayerArray[_col][_row].transform.position,_t,_isLastCell));
                grid_Mid_LayerArray[_col][_row].transform
                    .DOScale(Vector3.zero, .2f).SetEase(Ease.InBack)
                    .SetDelay(_t).OnComplete(() =>
                    {
                        // _col and _row are declared inside the loop, so each callback resets its
                        // own cell.
                        ResetCell(_col, _row,_isLastCell);
                
                    });
            }
            
            //bonus score
            int _resultRowCol = (_rowResult / column) + (_columnResult / row);

            _scoreGain += CalculateBonusScore(_resultRowCol);
            
            GameManager.instance.AddScore(_scoreGain, _blockPos);
            if (GameManager.instance.isTutorial)
            {
                if (GameManager.instance.currentTutnum == 1)
                {
                    PlayerPrefs.SetInt(ConstantKey.TUTORIAL_01_PASSED, 1);
                }
                PlayerPrefs.Save();
                StartCoroutine(GameManager.instance.PassedTutorial());
            }
            
            _cellsToClear.Clear();
            
            return true;
        }

        
        return false;
    }

    /// <summary>
    /// Bonus for the number of lines cleared: 10 for one line and 15 more for each extra line up to
    /// 130 at nine, then 150 above nine. Zero lines give 0. It also shows "Excellent" at 2,
    /// "Amazing" at 3 and "Awesome" from 4 up.
    /// </summary>
    private int CalculateBonusScore(int _resultRowCol)
    {
        int _addScore = 0;

        switch (_resultRowCol)
        {
            case 1:
                _addScore += 10;
                break;
            case 2:
                _addScore += 25;
                CreateTextEffect("Excellent");
                break;
            case 3:
                _addScore += 40;
                CreateTextEffect("Amazing");
                break;
            case 4:
                _addScore += 55;
                break;
            case 5:
                _addScore += 70;
                break;
            case 6:
                _addScore += 85;
                break;
            case 7:
                _addScore += 100;
                break;
            case 8:
                _addScore += 115;
                break;
            case 9:
                _addScore += 130;
                break;
            
        }
        
        //default from 4 up
        if (_resultRowCol >= 4)
        {
            CreateTextEffect("Awesome");
        }
        if (_resultRowCol > 9)
        {
            _addScore += 150;
        }

        
        
        return _addScore;
    }

    /// <summary>
    /// Shows a pooled text effect looked up by the given text at the UI text anchor with z 0. It
    /// grows to 1.5 after 0.5 s, then shrinks to zero a second after that. The object hides itself
    /// after 3 s.
    /// </summary>
    private void CreateTextEffect(string _text)
    {
        var _effGo = GameManager.instance.objectPool.GetObject(_text);
        _effGo.GetComponent<AutoHide>().AutoHideAfter(3);
        _effGo.SetActive(true);
        _effGo.GetComponentInChildren<ParticleSystem>().Play();
        _effGo.transform.position = new Vector3(GameManager.instance.uiManager.textUiPool.position.x,GameManager.instance.uiManager.textUiPool.position.y,0);
        _effGo.transform.DOScale(Vector3.one * 1.5f,0.2f).SetDelay(.5f).SetEase(Ease.OutBounce).OnComplete(()=>
        {
            _effGo.transform.DOScale(Vector3.zero,0.2f).SetDelay(1f).SetEase(Ease.InBack);
        });
    }

    /// <summary>
    /// Waits out the cell's ripple delay, then spawns the pooled burst named "Block_Effect_" plus
    /// the sprite name at the cell, at depth 1. The burst hides itself after 5.1 s.
    /// </summary>
    IEnumerator ShowEffectAfter(string _name, Vector3 _pos, float _t, bool _isLastCell = false)
    {
        yield return new WaitForSeconds(_t);
        var _effectClone = GameManager.instance.objectPool.GetObject("Block_Effect_" + _name);
        _effectClone.transform.position = new Vector3(_pos.x,_pos.y,1);
        _effectClone.SetActive(true);
        _effectClone.GetComponent<AutoHide>().AutoHideAfter(5.1f);
        
        // Only the coroutine flagged as last lowers isClearEffect, and it does so half a second
        // after its own burst.
        if (_isLastCell)
        {
            yield return new WaitForSeconds(.5f);
            isClearEffect = false;
        }
    }
    
    /// <summary>
    /// Check the grid for any cleared cells, horizontally and vertically
    /// </summary>
    /// <returns>Cleared cell indices</returns>
    public List<Vector2> CheckGrid(int[][] _grid)
    {
        //Row = Horizontal || Column = Vertical
        List<int[]> _columnCheckResult = CheckGridColumn(_grid);
        List<int[]> _rowCheckResult = CheckGridRow(_grid);
        
        List<int[]> _scoreCalculation = new List<int[]>();

        if (_columnCheckResult.Count > 0 && _rowCheckResult.Count > 0)
        {
            for (int i = 0; i < _columnCheckResult.Count; i++)
            {
                if (!_rowCheckResult.Any(_cell => _cell[0] == _columnCheckResult[i][0] && _cell[1] == _columnCheckResult[i][1]))
                {
                    // This appends to the row check's own list, which then becomes the merged
                    // result.
                    _rowCheckResult.Add(_columnCheckResult[i]);
                }
            }

            _scoreCalculation = _rowCheckResult;
        }

        if (_columnCheckResult.Count > 0 && _rowCheckResult.Count <= 0)
        {
            _scoreCalculation = _columnCheckResult;
        }

        if (_columnCheckResult.Count <= 0 && _rowCheckResult.Count > 0)
        {
            _scoreCalculation = _rowCheckResult;
        }
        
        List<Vector2> _cellCollect = new List<Vector2>();
        for (int i = 0; i < _scoreCalculation.Count; i++)
        {
            _cellCollect.Add(new Vector2(_scoreCalculation[i][0], _scoreCalculation[i][1]));
        }

        return _cellCollect;
    }
    

    /// <summary>
    /// Visual reset only: it hides the mid renderer, restores its scale and clears its sprite, and
    /// leaves gridArray alone. When called for the last cleared cell, it asks GameManager to
    /// recheck the available slots.
    /// </summary>
    public void ResetCell(int _col,int _ro, bool _isLastCell = false)
    {
        grid_Mid_LayerArray[_col][_ro].gameObject.SetActive(false);
        grid_Mid_LayerArray[_col][_ro].transform.localScale = Vector3.one;
        grid_Lowest_LayerArray[_col][_ro].SetSpriteId(0,grid_Mid_LayerArray[_col][_ro]);
        if (_isLastCell)
        {
            GameManager.instance.CheckAvailbleSlot();
        }
    }

    /// <summary>
    /// Empties every cell through SetGridValueAt and ResetCell. It then sets each mid color to
    /// opaque white, which undoes any earlier alpha fade.
    /// </summary>
    public void ResetAllGrid()
    {
        for (int _column = 0; _column < column; _column++)
        {
            for (int _row = 0; _row < row; _row++)
            {
                SetGridValueAt(_column, _row, 0);
                ResetCell(_column, _row);
                grid_Mid_LayerArray[_column][_row].color = Color.white;
            }
        }
    }

    /// <summary>
    /// Fades both layers out in a diagonal wave from (0,0), with delay 0.05 * (x + y): on 8x8 the
    /// last cell starts at 0.7 s. After waiting 1 s it either stops or tries a full-screen ad. Only
    /// when no ad is shown does it open the game-over screen and zero the score.
    /// </summary>
    public IEnumerator FadeColorEndGame(bool _isShowGameOver = true)
    {
        GameManager.instance.uiManager.frame.SetActive(false);
        for (int _column = 0; _column < column; _column++)
        {
            for (int _row = 0; _row < row; _row++)
            {
                grid_Mid_LayerArray[_column][_row].GetComponent<SpriteRenderer>().DOFade(0,.5f).SetDelay(0.05f * (_column + _row));
                grid_Lowest_LayerArray[_column][_row].GetComponent<SpriteRenderer>().DOFade(0,.5f).SetDelay(0.05f * (_column + _row));
            }  
        }
        yield return new WaitForSeconds(1f);
            
        if (!_isShowGameOver) yield break;

        if (!GameManager.instance.ShowFullScreenAds("GameOver"))
        {
            GameManager.instance.uiManager.ShowGameOver(GameManager.instance.scoreManager.Score, GameManager.instance.scoreManager.isHadHighScore);
            GameManager.instance.scoreManager.Score = 0;
        }
    }
    
    
    /// <summary>
    /// Counts cells whose value is exactly zero, from 0 up to column * row.
    /// </summary>
    public int GetEmptyCellNumber()
    {
        int _count = 0;
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                if (GetGridValue(i, j) == 0)
                {
                    _count++;
                }
            }
        }
        return _count;
    }

    /// <summary>
    /// Restores alpha with the same wave direction and timing as SetGridValueAndFade, undoing
    /// FadeColorEndGame.
    /// </summary>
    public void FadeColorRestart()
    {
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                grid_Mid_LayerArray[i][j].GetComponent<SpriteRenderer>().DOFade(1,.5f).SetDelay(0.05f * ((column-i) + (row-j)));
                grid_Lowest_LayerArray[i][j].GetComponent<SpriteRenderer>().DOFade(1f,.5f).SetDelay(0.05f * ((column-i) + (row-j)));
   
            }  
        }
    }
    #endregion
    
    #region BLOCK

    /// <summary>
    /// Lists every placement where the block fits in its current orientation. Each empty cell in
    /// turn is taken as the spot for element 0. For example, local positions (0,0),(0,1),(1,0)
    /// anchored at (2,3) give (2,3),(2,4),(3,3). A placement is kept only when all offset cells are
    /// on the board and empty.
    /// </summary>
    public List<List<Vector2>> GetAllAvailablePOsForBlock(Block _block)
    {
        List<List<Vector2>> _result = new List<List<Vector2>>();
    
        // Shared across anchors and cleared after a success, a hit on a filled cell, or an
        // incomplete fit, so each new anchor starts empty.
        List<Vector2> _tempAvailableSlot = new List<Vector2>();
        
        int _count = 0;
        
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                //Only CHECK the Empty slot
                if (GetGridValue(i, j) == 0)
                {
                    Vector2[] _oldPosArray = new Vector2[_block.localPosOfBlockElements.Length];
                    for (int k = 0; k < _block.localPosOfBlockElements.Length; k++)
                    {
                        _oldPosArray[k] = _block.localPosOfBlockElements[k];
                    }

                    bool _isCenter = true;
                    int _sizeCount = 0;
                
                    //Check On Zero
                    for (int k = 0; k < _oldPosArray.Length; k++)
                    {
                        int _column = i + (int) _oldPosArray[k].x - (int) _oldPosArray[0].x;
                        int _row = j + (int) _oldPosArray[k].y - (int) _oldPosArray[0].y;
                    
                        // Off-board cells are skipped rather than rejected. They keep _sizeCount
                        // below the element count, so the anchor is dropped.
                        if (_column < column && _row < row 
                            && _column >= 0 && _row >= 0)
                        {
                            //Check and Add the POS around 0
                            if (GetGridValue(_column, _row) == 0 && _isCenter)
                            {
                                _sizeCount++;
                                _tempAvailableSlot.Add(new Vector2(_column,_row));
                            }

                            // After the first filled cell, _isCenter stays false, so no later
                            // element of this anchor can count.
                            if (GetGridValue(_column, _row) != 0)
                            {
                                _isCenter = false;
                                _tempAvailableSlot.Clear();
                            }

                            if (_sizeCount == _oldPosArray.Length && _tempAvailableSlot.Count > 0)
                            {
                                _result.Add(new List<Vector2>());
                                _count++;
                                foreach (Vector2 _ve in _tempAvailableSlot)
                                {
                                    _result[_count - 1].Add(_ve);
                                }
                                _tempAvailableSlot.Clear();
                            } 
                        }
                    }
                
                    if (_sizeCount != _oldPosArray.Length)
                    {
                        _tempAvailableSlot.Clear();
                    }
                
                    //Rotate the local pos
                    for (int k = 0; k < _oldPosArray.Length; k++)
                    {
                        Vector2 _newPos = new Vector2(_oldPosArray[k].y, _oldPosArray[k].x * -1);
                        _oldPosArray[k] = _newPos;
                    }
                }
            }
        }
        
        return _result;
    }
    
    /// <summary>
    /// this func to calculate the potential score value
    /// return int: rowCol
    /// return int: number of blank grid
    /// </summary>
    public Vector2Int CheckBlockCanDropAndClear_All(Block _bl,bool _isCheckRotate = true, bool _isCheckBottomBlock = false)
    {
        if (!_isCheckBottomBlock)
        {
            // Unless the block is a bottom block, its dock and pick state is reset and it is
            // parented to the object pool before the test.
            _bl.isOnDock = false;
            _bl.isPicked = false;
            _bl.anchorPoint = GameManager.instance.objectPool.transform;
            _bl.gameObject.SetActive(true);
            _bl.gameObject.SetActive(false);
        }
        
        

        int _saveRotateCount = 0;
        int _colRowValue = 0;
        int _blankValue = 0;
        
        
        // Every pass rotates the block once with RotateBlock(false), so positions come from that
        // pass's orientation.
        int _totalRotate = _isCheckRotate ? 4 : 1;
        for (int i = 0; i < _totalRotate; i++)
        {
            //Get all of available slot
            List<List<Vector2>> _availablePos = GetAllAvailablePOsForBlock(_bl);
            
            if (_availablePos.Count > 0)
            {
                //Once place one available slot
                for (int j = 0; j < _availablePos.Count; j++)
                {
                    int _currentBlankValue = 0;
                    //Create a temp
                    int[][] _tempGrid = new int[column][];
                    for (int k = 0; k < column; k++)
                    {
                        _tempGrid[k] = new int[row];
                        for (int l = 0; l < column; l++)
                        {
                            _tempGrid[k][l] = GetGridValue(k, l);
                        }
                    }
                    
                    //Place a available slot to temp grid
                    foreach (Vector2 _ve in _availablePos[j])
                    {
                        if (VerifyPosOnGrid(_ve))
                        {
                            _tempGrid[(int) _ve.x][(int) _ve.y] = 1;
                        }
                    }
                    
                    List<Vector2> _currentGrid = CheckGrid(_tempGrid);
                    
                    // More than 7 cleared cells means at least one full line on an 8-wide board.
                    if (_currentGrid.Count > 7)
                    {
                        bool _isFull = true;
                        string _tempToSave = string.Empty;
                        foreach (var _ve1 in _availablePos[j])
                        {
                            // A placement counts only if each of its cells is on the board and
                            // still empty. Blanks are placement cells that the clear would not
                            // remove.
                            if (VerifyPosOnGrid(_ve1) && GetGridValue((int)_ve1.x, (int)_ve1.y) <= 0)
                            {
                                _tempToSave += _ve1.x  + "," + _ve1.y + "|";
                                if (_currentGrid.IndexOf(_ve1) < 0)
                                {
                                    _currentBlankValue++;
                                }
                            }
                            else
                            {
                                _isFull = false;
                            }
                        }

                        if (_isFull && _currentGrid.Count > _colRowValue)
                        {
                            _blankValue = _currentBlankValue;
                            _colRowValue = _currentGrid.Count;
                            _saveRotateCount = i;

                            _tempToSave = _tempToSave.TrimEnd(new char[] {'|'});
                            // For example, placement (2,3),(2,4),(3,3) for block 5 that clears 16
                            // cells with one cell left gives "2,3|2,4|3,3\n5-16-1".
                            _tempToSave += "\n" + _bl.blockId + "-" + _colRowValue + "-" + _blankValue;

                            _listPosToShowSugestion.Add(_tempToSave);
                        }
                    }
                }
            }

            if (_isCheckRotate)
            {
                _bl.RotateBlock(false);
            }
        }
        
        if (_isCheckRotate)
        {
            // After the loop's passes, these extra rotations use the index of the best pass so the
            // block is left facing that way.
            for (int i = 0; i < _saveRotateCount; i++)
            {
                _bl.RotateBlock(false);
            }
        }
        
        return new Vector2Int(_colRowValue, _blankValue);
    }
    
    
    /// <summary>
    /// Returns true at the first placement where the whole block fits and leaves that placement's
    /// cells in _listAvailble. The list should arrive empty, because entries are appended and a
    /// failed anchor clears it. When nothing fits, the list ends empty.
    /// </summary>
    public bool CheckAvailbleSlotForBlock(Block _block, List<Vector2> _listAvailble)
    {
        bool _available = false;
        
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                //Only CHECK the Empty slot
                if (GetGridValue(i, j) == 0 && !_available)
                {
                    Vector2[] _oldPosArray = new Vector2[_block.localPosOfBlockElements.Length];
                    for (int k = 0; k < _block.localPosOfBlockElements.Length; k++)
                    {
                        _oldPosArray[k] = _block.localPosOfBlockElements[k];
                    }
                    
                    if (_available)
                    {
                        break;
                    }
                    
                    bool _isCenter = true;
                    int _sizeCount = 0;
                
                    //Check On Zero
                    for (int k = 0; k < _oldPosArray.Length; k++)
                    {
                        if (_available)
                        {
                            break;
                        }
                        
                        int _column = i + (int) _oldPosArray[k].x - (int) _oldPosArray[0].x;
                        int _row = j + (int) _oldPosArray[k].y - (int) _oldPosArray[0].y;
                    
                        if (_column < column && _row < row 
                            && _column >= 0 && _row >= 0)
                        {
                            //Check and Add the POS around 0
                            if (GetGridValue(_column, _row) == 0 && _isCenter)
                            {
                                _sizeCount++;
                                _listAvailble.Add(new Vector2(_column,_row));
                            }

                            if (GetGridValue(_column, _row) != 0)
                            {
                                _isCenter = false;
                                _listAvailble.Clear();
                                // Unlike the scan in GetAllAvailablePOsForBlock, a filled cell
                                // ends this anchor at once.
                                break;
                            }

                            if (_sizeCount == _oldPosArray.Length)
                            {
                                _available = true;
                                break;
                            } 
                        }
                    }
                
                    if (_sizeCount != _oldPosArray.Length)
                    {
                        _listAvailble.Clear();
                    }
                
                    //Rotate the local pos
                    for (int k = 0; k < _oldPosArray.Length; k++)
                    {
                        Vector2 _newPos = new Vector2(_oldPosArray[k].y, _oldPosArray[k].x * -1);
                        _oldPosArray[k] = _newPos;
                    }
                }

                if (_available)
                {
                    break;
                }
            }
            if (_available)
            {
                break;
            }
        }
        
        return _available;
    }

    


    /// <summary>
    /// Checks a drop whose anchor is element 0's current Id. Every offset cell must be distinct, on
    /// the board and empty, and element 0 must report IsRightPos. Only on success does it write the
    /// computed cell Id into elements 1 onward, pairing list index i with element i. An occupied
    /// anchor cell leaves _checkCount at 0, so the method returns false.
    /// </summary>
    public bool BlockPosIsRight(Block _block)
    {
        int _checkCount = 0;
        Vector2 _finalPos = _block.GetBlockElements()[0].Id;
        List<Vector2> _blockIdsListTemp = new List<Vector2>();
        
        if (!VerifyPosOnGrid(_finalPos))
        {
            return false;
        }
        if (!_block.GetBlockElements()[0].IsRightPos)
        {
            return false;
        }
        
        if (GetGridValue((int) _finalPos.x, (int) _finalPos.y) == 0)
        {
            for (int i = 0; i < _block.localPosOfBlockElements.Length; i++)
            {
                Vector2 _newPos = new Vector2(_finalPos.x + _block.localPosOfBlockElements[i].x -
                                              _block.localPosOfBlockElements[0].x , 
                    _finalPos.y + _block.localPosOfBlockElements[i].y - 
                                         _block.localPosOfBlockElements[0].y);
                // Duplicate offsets are dropped here. The count check below then rejects a block
                // whose elements would overlap.
                if (_blockIdsListTemp.IndexOf(_newPos) < 0)
                {
                    _blockIdsListTemp.Add(_newPos);
                }
            }

            if (_blockIdsListTemp.Count == _block.GetBlockElements().Length)
            {
                foreach (Vector2 _v in _blockIdsListTemp)
                {
                    if (!VerifyPosOnGrid(_v))
                    {
                        return false;
                    }
                    
                    if (GetGridValue((int) _v.x, (int) _v.y) == 0)
                    {
                        _checkCount++;
                    }
                }
            }
            else
            {
                return false;
            }
        }

        if (_checkCount == _block.GetBlockElements().Length)
        {
            for (int i = 1; i < _blockIdsListTemp.Count; i++)
            {
                Vector2 _newPos = new Vector2(_blockIdsListTemp[i].x , _blockIdsListTemp[i].y);

                if (VerifyPosOnGrid(_newPos))
                {
                    _block.GetBlockElements()[i].Id = _newPos;
                }
                else
                {
                    return false;
                }
            }
            
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True when both coordinates lie in [0, column) and [0, row). Floats are compared, so 7.5
    /// passes on 8x8, and later int casts truncate it to 7.
    /// </summary>
    public bool VerifyPosOnGrid(Vector2 _vt)
    {
        if (_vt.x >= 0 && _vt.x < column && 
            _vt.y >= 0 && _vt.y < row)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// No bounds check: an off-board vector throws IndexOutOfRangeException.
    /// </summary>
    public GameObject GetLowestGridObj(Vector2 _vt)
    {
        return grid_Lowest_LayerArray[(int)_vt.x][(int)_vt.y].gameObject;
    }
    #endregion

    /// <summary>
    /// Writes the live board in the same column-major, comma-terminated format that LoadData
    /// parses. For example, cell (0,1) is the second value.
    /// </summary>
    public void SaveGrid()
    {
        string _save = string.Empty;
        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                _save += GetGridValue(i, j) + ",";
            }
        }

        PlayerPrefs.SetString(ConstantKey.CURRENT_GAME_GRID, _save);
        PlayerPrefs.Save();
    }
}
