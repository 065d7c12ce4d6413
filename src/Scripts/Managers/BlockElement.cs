/*
 * Tracks which grid cell a block piece is over. Each frame, until DropBlockElement freezes it, it
 * matches the piece's position against every child of the grid manager and stores that cell's Id,
 * or (-1,-1) with IsRightPos false. ResetBLockElement resumes tracking.
 */
using UnityEngine;

public class BlockElement : MonoBehaviour
{
    [SerializeField] private Vector2 id;
    private bool _isDropped;
    private int spriteId;
    private Sprite _sprite;
    private Vector3 _firstLocalPos;
    private bool isRightPos;

    public int SpriteId { get { return spriteId; } set { spriteId = value; } }
    public Vector2 Id { get { return id; } set { id = value; } }
    public bool IsRightPos
    {
        get { return isRightPos; }
        set { isRightPos = value; }
    }

    private void Awake()
    {
        _sprite = GetComponent<SpriteRenderer>().sprite;
        // Without a GameManager, SpriteId stays 0.
        if(GameManager.instance != null)
        {
            spriteId = GameManager.instance.spawnManager.ConvertSpriteNameToId(_sprite.name);
        }
    }

    public void UpdateLocalPos()
    {
        _firstLocalPos = transform.localPosition;
    }

    public void ResetBLockElement()
    {
        _isDropped = false;
    }

    public void DropBlockElement()
    {
        _isDropped = true;
    }

    private void Update()
    {
        if (_isDropped)
        {
            return;
        }

        // While the piece is not dropped, this overwrites the Inspector-set id on every frame.
        id = FindNearestGrid();
        if (id == new Vector2(-1, -1))
        {
            isRightPos = false;
        }

        else
        {
            isRightPos = true;
        }
    }

    private Vector2 FindNearestGrid()
    {
        Vector2 tempId = new Vector2(-1, -1);
        float offset = 0.7f;
        foreach (Transform pos in GameManager.instance.gridManager.transform)
        {
            // Bounds are inclusive and the loop does not stop early, so the last matching child
            // wins: at x=1.0, cells at x=0.4 and x=1.5 both lie within 0.7 and the later one is
            // chosen.
            if (transform.position.x <= pos.position.x + offset &&
                transform.position.x >= pos.position.x - offset &&
                transform.position.y <= pos.position.y + offset &&
                transform.position.y >= pos.position.y - offset)
            {
                tempId = pos.GetComponent<GridElement>().Id;
            }
        }

        return tempId;
    }
}
