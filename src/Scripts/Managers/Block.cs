/*
 * A block of the dock, one child element per cell, each child paired by index with an entry of
 * localPosOfBlockElements. While the block is picked and a touch has begun, Update asks the grid
 * each frame whether the block fits; if it does, it collects the element ids and hands them, with
 * the first element's sprite, to GameManager to show the ghost; otherwise it hides the ghost.
 * Rotation rewrites the local positions and lays the children out again, and ResetRotate rebuilds
 * the positions from the children's names, so the array length and the child count must match.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Block : MonoBehaviour
{
    #region CONFIG
    /// <summary>
    /// Entry i is the offset, in cells, of child i; UpdateElementsPos walks the children, so an
    /// array shorter than the child count fails there.
    /// </summary>
    public Vector2[] localPosOfBlockElements;
    public int blockId;
    #endregion

    #region STATE
    public bool isOnDock;
    public bool isPicked;
    public Transform anchorPoint;
    /// <summary>
    /// Refilled on each frame that the block fits, so it holds the cells of the latest fitting
    /// position only.
    /// </summary>
    public List<Vector2> currentTruePos = new List<Vector2>();
    private bool isRightPos;
    public bool IsRightPos { get { return isRightPos; } }
    #endregion

    #region UNITY CALLBACK
    void Update()
    {
        if (!isPicked || !GameManager.instance.controllerManager._isOnBeginTouched)
            return;

        isRightPos = GameManager.instance.gridManager.BlockPosIsRight(this);
        if (isRightPos)
        {
            BlockElement[] _elements = GetBlockElements();
            currentTruePos.Clear();
            foreach (BlockElement _element in _elements)
            {
                currentTruePos.Add(_element.Id);
            }
            GameManager.instance.BlockOnRightPos(currentTruePos, _elements[0].SpriteId, true);
        }
        else
        {
            GameManager.instance.HideGhost();
        }
    }
    #endregion

    #region ELEMENTS
    public BlockElement[] GetBlockElements()
    {
        BlockElement[] _elements = new BlockElement[transform.childCount];
        for (int _i = 0; _i < _elements.Length; _i++)
        {
            _elements[_i] = transform.GetChild(_i).GetComponent<BlockElement>();
        }
        return _elements;
    }

    /// <summary>
    /// Lay the elements out one grid cell apart, at their local positions
    /// </summary>
    private void UpdateElementsPos()
    {
        float _cellSize = 1 + GameManager.instance.gridManager.scaleCellSize;
        BlockElement[] _elements = GetBlockElements();
        for (int _i = 0; _i < _elements.Length; _i++)
        {
            // Offsets are in cells and the pitch is one cell plus the grid's gap: with
            // scaleCellSize 0.1, offset (1, 2) sits at local (1.1, 2.2).
            _elements[_i].transform.localPosition = new Vector3(localPosOfBlockElements[_i].x * _cellSize, localPosOfBlockElements[_i].y * _cellSize, 0);
            _elements[_i].UpdateLocalPos();
        }
    }

    public Vector3 GetActuallyCenterPos()
    {
        BlockElement[] _elements = GetBlockElements();
        Vector3 _sum = Vector3.zero;
        foreach (BlockElement _element in _elements)
        {
            _sum += _element.transform.position;
        }
        // The mean of the elements' world positions, which is not the transform's own position
        // when the shape is lopsided.
        return _sum * (1f / _elements.Length);
    }

    public void ScaleBlockChild(Vector3 _scale, float _time)
    {
        foreach (BlockElement _element in GetBlockElements())
        {
            _element.transform.DOScale(_scale, _time);
        }
    }

    public void ReduceBlockOpacity(float _alpha)
    {
        foreach (BlockElement _element in GetBlockElements())
        {
            _element.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, _alpha);
        }
    }
    #endregion

    #region DROP
    public void DropBlock()
    {
        foreach (BlockElement _element in GetBlockElements())
        {
            _element.DropBlockElement();
        }
    }

    public void ClearListPos()
    {
        currentTruePos.Clear();
    }

    public void ResetToDefault()
    {
        foreach (BlockElement _element in GetBlockElements())
        {
            _element.ResetBLockElement();
            // Picking scales the elements, so the scale is put back here before they are laid out
            // again.
            _element.transform.localScale = Vector3.one;
        }
        UpdateElementsPos();
        isRightPos = false;
        isPicked = false;
    }
    #endregion

    #region ROTATE
    /// <summary>
    /// A quarter turn: (x, y) becomes (y, -x), as the grid turns its copies
    /// </summary>
    /// <param name="_isPlayerSee"></param>
    public void RotateBlock(bool _isPlayerSee)
    {
        for (int _i = 0; _i < localPosOfBlockElements.Length; _i++)
        {
            // Four turns bring a shape back: (1, 0) goes to (0, -1), then (-1, 0), then (0, 1),
            // then (1, 0).
            localPosOfBlockElements[_i] = new Vector2(localPosOfBlockElements[_i].y, localPosOfBlockElements[_i].x * -1);
        }
        UpdateElementsPos();
        if (_isPlayerSee)
        {
            GameManager.instance.soundManager.PlayRotateSound();
        }
    }

    /// <summary>
    /// Back to the configured shape: each element is named after its grid offset "x|y"
    /// </summary>
    public void ResetRotate()
    {
        BlockElement[] _elements = GetBlockElements();
        for (int _i = 0; _i < _elements.Length; _i++)
        {
            string[] _splitted = _elements[_i].name.Split('|');
            // The names give the unrotated offsets, so this undoes any number of turns; a child
            // whose name is not "x|y" makes the parse fail.
            localPosOfBlockElements[_i] = new Vector2(float.Parse(_splitted[0]), float.Parse(_splitted[1]));
        }
        UpdateElementsPos();
    }

    public void RandomRotateBlock()
    {
        // The upper bound is exclusive for ints, so this makes 0 to 3 quarter turns, silently.
        int _turns = Random.Range(0, 4);
        for (int _i = 0; _i < _turns; _i++)
        {
            RotateBlock(false);
        }
    }
    #endregion
}
