/*
 * Holds one grid cell's Id, an IsEmpty flag and a sprite index into the spawn manager's
 * spriteArray, where index 0 hides the renderer's object.
 */
using UnityEngine;

public class GridElement : MonoBehaviour
{
    [SerializeField] private Vector2 id = new Vector2(-1, -1);
    [SerializeField] private bool isEmpty = true;
    private SpriteRenderer _spriteRen;
    private int spriteId;

    /// <summary>
    /// The renderer used is the argument, which hides the field cached in Awake.
    /// </summary>
    public void SetSpriteId(int _id, SpriteRenderer _spriteRen)
    {
        spriteId = _id;
        _spriteRen.sprite = GameManager.instance.spawnManager.spriteArray[spriteId];

        if (spriteId == 0)
        {
            _spriteRen.gameObject.SetActive(false);
        }

        else
        {
            _spriteRen.gameObject.SetActive(true);
        }
    }

    private void Awake()
    {
        _spriteRen = GetComponent<SpriteRenderer>();
    }

    public Vector2 Id { get { return id; } set { id = value; } }

    public void Reset()
    {
        isEmpty = false;
    }

    public bool IsEmpty
    {
        get { return isEmpty; }
        set { isEmpty = value; }
    }
}
