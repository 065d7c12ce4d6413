/*
 * Draws a preview on a grid of sprite cells. Each ShowGhostAt call visits every cell in
 * gridTransforms, shows and restyles the cells whose (row, column) pair is in one of the given
 * lists, and hides all other cells. The index overload draws a faint preview using a sprite taken
 * from the spawn manager by index. The Sprite overload makes the preview pulse with a looping
 * fade. ShowGrayEndGame fades in one cell after a delay, and HideGhost deactivates every cell, so
 * gridTransforms must be assigned before any of these calls.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GhostManager : MonoBehaviour
{
    /// <summary>
    /// Jagged grid indexed [row][column]; a position's x selects the row and its y the column.
    /// </summary>
    public Transform[][] gridTransforms;

    /// <summary>
    /// Show ghost at the position.
    /// </summary>
    /// <param name="_posArray">Position array.</param>
    /// <param name="_canClearCellPosArr">Can clear cell position array.</param>
    /// <param name="_spriteId">Ghost's sprite Id.</param>
    public void ShowGhostAt(List<Vector2> _posArray, List<Vector2> _canClearCellPosArr, int _spriteId, bool _isCheckGrid = false)
    {
        for (int i = 0; i < gridTransforms.Length; i++)
        {
            for (int j = 0; j < gridTransforms[i].Length; j++)
            {
                Transform _tr = gridTransforms[i][j];
                // Membership is a linear List.IndexOf scan using Vector2 equality, so position
                // (2,3) matches gridTransforms[2][3]; a cell in both lists takes this preview
                // branch.
                if (_posArray.IndexOf(new Vector2(i, j)) != -1)
                {
                    // DOKill(false) stops any running tween on the renderer without completing it,
                    // so a looping fade started by the other overload cannot overwrite the colour
                    // set next.
                    _tr.GetComponent<SpriteRenderer>().DOKill(false);
                    _tr.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.2f);
                    _tr.GetComponent<SpriteRenderer>().sprite = GameManager.instance.spawnManager.spriteArray[_spriteId];
                    if (!_tr.gameObject.activeSelf)
                    {
                        _tr.gameObject.SetActive(true);
                    }
                }
                else if (_canClearCellPosArr.IndexOf(new Vector2(i, j)) != -1 && _isCheckGrid)
                {
                    // Cells listed as clearable are drawn at full opacity only when _isCheckGrid
                    // is true; otherwise they fall through to the else branch and are hidden.
                    _tr.GetComponent<SpriteRenderer>().DOKill(false);
                    _tr.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
                    _tr.GetComponent<SpriteRenderer>().sprite = GameManager.instance.spawnManager.spriteArray[_spriteId];
                    if (!_tr.gameObject.activeSelf)
                    {
                        _tr.gameObject.SetActive(true);
                    }
                }
                else
                {
                    // Hiding every unlisted cell makes each call replace the previous preview
                    // instead of adding to it.
                    if (_tr.gameObject.activeSelf)
                    {
                        _tr.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the ghost at.
    /// </summary>
    /// <param name="_posArray">Position array.</param>
    /// <param name="_canClearCellPosArr">Can clear cell position array.</param>
    /// <param name="_sprite">Sprite.</param>
    /// <param name="_isCheckGrid">If set to <c>true</c> is check grid.</param>
    /// <param name="_alphaIndex">Alpha index.</param>
    public void ShowGhostAt(List<Vector2> _posArray, List<Vector2> _canClearCellPosArr, Sprite _sprite, bool _isCheckGrid = false, float _alphaIndex = 0f)
    {
        for (int i = 0; i < gridTransforms.Length; i++)
        {
            for (int j = 0; j < gridTransforms[i].Length; j++)
            {
                Transform _tr = gridTransforms[i][j];
                if (_posArray.IndexOf(new Vector2(i, j)) != -1)
                {
                    _tr.GetComponent<SpriteRenderer>().DOKill(false);
                    _tr.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
                    // Loops -1 means the fade runs forever, going from alpha 1 to 0 and back over
                    // 0.7 s each way, until a later DOKill on this renderer.
                    _tr.GetComponent<SpriteRenderer>().DOFade(0f, 0.7f).SetLoops(-1, LoopType.Yoyo);
                    _tr.GetComponent<SpriteRenderer>().sprite = _sprite;
                    if (!_tr.gameObject.activeSelf)
                    {
                        _tr.gameObject.SetActive(true);
                    }
                }
                else if (_canClearCellPosArr.IndexOf(new Vector2(i, j)) != -1 && _isCheckGrid)
                {
                    _tr.GetComponent<SpriteRenderer>().DOKill(false);
                    _tr.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
                    _tr.GetComponent<SpriteRenderer>().sprite = _sprite;
                    if (!_tr.gameObject.activeSelf)
                    {
                        _tr.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (_tr.gameObject.activeSelf)
                    {
                        _tr.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The position's x and y are cast to int to index the grid. The cell starts fully transparent
    /// and fades to opaque after _delayTime, so giving cells increasing delays reveals them one
    /// after another.
    /// </summary>
    public void ShowGrayEndGame(Vector2 _posArray, Sprite _sprite, float _delayTime, float _fadeTime)
    {
        int i = (int)_posArray.x;
        int j = (int)_posArray.y;
        Transform _tr = gridTransforms[i][j];
        _tr.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
        _tr.GetComponent<SpriteRenderer>().sprite = _sprite;
        if (!_tr.gameObject.activeSelf)
        {
            _tr.gameObject.SetActive(true);
        }
        _tr.GetComponent<SpriteRenderer>().DOFade(1f, _fadeTime).SetDelay(_delayTime);
    }

    /// <summary>
    /// Hide the ghosts.
    /// </summary>
    public void HideGhost()
    {
        // Only activeSelf is changed here; sprites and colours stay as they were until the next
        // ShowGhostAt call resets them.
        for (int i = 0; i < gridTransforms.Length; i++)
        {
            for (int j = 0; j < gridTransforms[i].Length; j++)
            {
                Transform _tr = gridTransforms[i][j];
                if (_tr.gameObject.activeSelf)
                {
                    _tr.gameObject.SetActive(false);
                }
            }
        }
    }
}
