/*
 * Builds and refills the three-slot dock of pieces the player drags onto the grid. ConfigRule must
 * run first: it parses JSON rule text into block shapes, block groups and spawn-count loops, which
 * GenBlockToPool uses to build one pooled template per shape and RuleFilter uses to pick ids. A
 * refill first tries FindBestFitBlock, which asks the grid manager for a shape that scores on the
 * board, and falls back to the loop rules for the other slots. Dock ids and used-slot indexes are
 * written to PlayerPrefs after every refill so LoadBottomBlock can rebuild the same dock through
 * the array overload of SpawnBottomBlocks.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class SpawnManager : MonoBehaviour
{
    /// <summary>
    /// When not empty, these take priority over both the PlayerPrefs rule text and the bundled
    /// Resources files in ConfigRule.
    /// </summary>
    public static string loop_StaticConfigString = string.Empty;
    public static string block_StaticConfigString = string.Empty;


    /// <summary>
    /// One shape: its id and the names of the blockSample children it keeps, each name later parsed
    /// by GenBlockToPool as "x|y".
    /// </summary>
    [System.Serializable]
    public struct Block_Config
    {
        public int id;
        public List<string> elementNames;
    }

    /// <summary>
    /// One block group: block ids kept as strings and parsed with int.Parse when picked.
    /// </summary>
    [System.Serializable]
    public struct Group_Config
    {
        public List<string> blockIds;
    }

    /// <summary>
    /// Applies while spawnCount lies within start..end; left, mid and right hold group indexes as
    /// strings for the three dock slots, and an end of -1 marks an entry that rewinds spawnCount to
    /// repeat in RuleFilter.
    /// </summary>
    [System.Serializable]
    public struct Loop_Config
    {
        public int start;
        public List<string> mid;
        public List<string> right;
        public List<string> left;
        public int repeat;
        public int end;
    }


    public Transform blockSample;
    public Transform[] bottomAnchorObjects;
    public Sprite[] spriteArray;
    public Sprite recommendSprite;

    [SerializeField]
    public List<Block_Config> blockConfig_Data = new List<Block_Config>();
    [SerializeField]
    public List<Loop_Config> loopConfig_Data = new List<Loop_Config>();
    [SerializeField]
    public List<Group_Config> groupConfig_Data = new List<Group_Config>();
    /// <summary>
    /// Block id per dock slot for the current set; 0 marks a slot not filled yet, and
    /// FindBestFitBlock skips any id already listed here.
    /// </summary>
    private List<int> bottomBlocIds = new List<int>() { 0, 0, 0 };
    [HideInInspector]
    public int spawnCount;
    [SerializeField]
    private bool _isSpawning = false;
    public bool IsSpawning { get { return _isSpawning; } }
    /// <summary>
    /// Pooled block objects in dock order; the list index is the slot index used by PickBlockWithId
    /// and by the used-slot list.
    /// </summary>
    private List<GameObject> bottomBlockObjects = new List<GameObject>();

    /// <summary>
    /// Ids whose config sets IsRotate; only these get a random rotation on spawn.
    /// </summary>
    private List<int> _listBlockRotatable = new List<int>();
    /// <summary>
    /// Grid positions of the winning placement found by the last search, passed on to show a hint.
    /// </summary>
    private List<Vector2> _listPosToShowSugestion = new List<Vector2>();
    public void Init()
    {
        // A saved dock is restored when possible; otherwise a new set is generated.
        if (!LoadBottomBlock())
        {
            SpawnBottomBlocks();
        }
        
    }
    public void ConfigRule()
    {
        // Priority is the static string, then saved PlayerPrefs text, then the bundled
        // Configs/LoopConfig asset; the same text supplies both BlockGroup and Loop.
        string looprule = PlayerPrefs.GetString(ConstantKey.LOOP_CONFIG, string.Empty); ;
        if (!string.IsNullOrEmpty(loop_StaticConfigString))
        {
            looprule = loop_StaticConfigString;
        }
        if (string.IsNullOrEmpty(looprule))
        {
            looprule = Resources.Load<TextAsset>("Configs/LoopConfig").ToString();
           
        }
        var N = SimpleJSON.JSON.Parse(looprule);
        // Lists are appended to and never cleared here, so calling ConfigRule twice duplicates
        // every entry.
        for (int i = 0; i < N["BlockGroup"].Count; i++)
        {
            Group_Config groupConfig = new Group_Config();
            groupConfig.blockIds = new List<string>();
            // Each BlockGroup entry is one comma-separated string and empty items are dropped; for
            // example "3,7," gives ids 3 and 7.
            string[] items = N["BlockGroup"][i].Value.Split(',');
            foreach (string item in items)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    groupConfig.blockIds.Add(item);
                }
            }
            groupConfig_Data.Add(groupConfig);
        }

        //Config Block
        string blocksetup = PlayerPrefs.GetString(ConstantKey.BLOCK_CONFIG, string.Empty);
        if (!string.IsNullOrEmpty(block_StaticConfigString))
        {
            blocksetup = block_StaticConfigString;
        }

        if (string.IsNullOrEmpty(blocksetup))
        {
            blocksetup = Resources.Load<TextAsset>("Configs/BlockConfig").ToString();
        }
        var O = SimpleJSON.JSON.Parse(blocksetup);
        for (int i = 0; i < O["Block"].Count; i++)
        {
            Block_Config blockConfig;
            blockConfig = new Block_Config();
            blockConfig.elementNames = new List<string>();
            blockConfig.elementNames.Clear();
            // Element names must match child names of blockSample, since GenBlockToPool keeps only
            // those children.
            for (int j = 0; j < O["Block"][i]["Elements"].Count; j++)
            {
                blockConfig.elementNames.Add(O["Block"][i]["Elements"][j].Value);
            }
            blockConfig.id = O["Block"][i]["Id"].AsInt;
            if (O["Block"][i]["IsRotate"].AsBool)
            {
                _listBlockRotatable.Add(blockConfig.id);
            }
            blockConfig_Data.Add(blockConfig);
        }

        //Config Loop
        string loopconfig = looprule;
        if (!string.IsNullOrEmpty(loop_StaticConfigString))
        {
            loopconfig = loop_StaticConfigString;
        }
        var M = SimpleJSON.JSON.Parse(loopconfig);
        for (int i = 0; i < M["Loop"].Count; i++)
        {
            Loop_Config config;
            config = new Loop_Config();
            config.mid = new List<string>();
            config.right = new List<string>();
            config.left = new List<string>();
            config.start = M["Loop"][i]["Start"].AsInt;
            config.repeat = M["Loop"][i]["Repeat"].AsInt;
            config.end = M["Loop"][i]["End"].AsInt;
            // Mid, Left and Right are comma strings of indexes into groupConfig_Data, with empty
            // items dropped as for groups.
            string[] mid_items = M["Loop"][i]["Mid"].Value.Split(',');
            foreach (string item in mid_items)
            {
                if (!string.IsNullOrEmpty(item)) {
                    config.mid.Add(item);
                }
            }
            string[] left_items = M["Loop"][i]["Left"].Value.Split(',');
            foreach (string item in left_items)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    config.left.Add(item);
                }
            }
            string[] right_items = M["Loop"][i]["Right"].Value.Split(',');
            foreach (string item in right_items)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    config.right.Add(item);
                }
            }

            loopConfig_Data.Add(config);
        }
    }

    /// <summary>
    /// Generates a fresh dock set. The grid state is saved to its history first, then all slot ids
    /// are zeroed so FindBestFitBlock does not exclude ids from the previous set.
    /// </summary>
    public void SpawnBottomBlocks()
    {
        int numPlay = PlayerPrefs.GetInt(ConstantKey.num_play_Analystic, 0);

        //Save Gid
        GameManager.instance.gridManager.SaveGidHistory();


        _isSpawning = true;

        bottomBlockObjects.Clear();
        for (int i = 0; i < bottomBlocIds.Count; i++)
        {
            bottomBlocIds[i] = 0;
        }

        spawnCount++;
        int emptyCell = GameManager.instance.gridManager.GetEmptyCellNumber();
        GameManager.instance.soundManager.PlayBlockSpawnFly();
        bool isbreakOutRuleTwoTime = true;
        bool isFindedBestBlock = false;
        // Slot i asks RuleFilter for position i+1: 0 is Left, 1 is Mid, 2 is Right. At most one
        // slot per set takes a best-fit result; when the search returns -1 the flag is cleared so
        // the next slot searches again, and this slot falls back to the loop rules.
        for (int i = 0; i < 3; i++)
        {
            
            int id = 1;
            int randomChance = Random.Range(1, 3);
            if (randomChance >= 0 && !isFindedBestBlock)
            {
                isFindedBestBlock = true;
                id = FindBestFitBlock();
                Debug.LogError("Best Fit Block " + i + " Id: " + id);
                if (id == -1)
                {
                    isFindedBestBlock = false;
                    isbreakOutRuleTwoTime = true;
                    id = RuleFilter(i + 1);
                }
            }
            else
            {
                isbreakOutRuleTwoTime = true;
                id = RuleFilter(i + 1);
            }
            // Any -1 still left at this point becomes id 1.
            if (id == -1) { id = 1; }
            Debug.LogError("Final Block " + i + " Id: " + id);
            bottomBlocIds[i] = id;
            // The pool object is reused, so earlier tweens are killed and per-use state is reset
            // before it is shown again.
            GameObject blockObject = GameManager.instance.objectPool.GetObject(id.ToString());
            blockObject.transform.DOKill();
            Block _blScript = blockObject.GetComponent<Block>();
            _blScript.ClearListPos();
            _blScript.ResetToDefault();

            // Index 0 of spriteArray is never picked because the integer upper bound is exclusive;
            // every child element gets the same sprite and its index.
            int spriteRandomIndex = Random.Range(1 , spriteArray.Length);
            foreach (Transform item in blockObject.transform)
            {
                item.GetComponent<SpriteRenderer>().sprite = spriteArray[spriteRandomIndex];
                item.GetComponent<BlockElement>().SpriteId = spriteRandomIndex;
            }

            _blScript.isOnDock = false;

            // Kept inactive while rotation and opacity are set, then enabled once positioned.
            blockObject.SetActive(false);

            if (isbreakOutRuleTwoTime)
            {
                // Clears rotation left from an earlier use of this pooled object before a
                // rotatable id gets a random one.
                _blScript.ResetRotate();
            }

            #region -> Block Rotate
            if (_listBlockRotatable.IndexOf(id) >= 0 && isbreakOutRuleTwoTime)
            {
                _blScript.RandomRotateBlock();
            }
            #endregion

            _blScript.ReduceBlockOpacity(1f);

            bottomBlockObjects.Add(blockObject);
            _blScript.anchorPoint = bottomAnchorObjects[i];
            Vector3 actuallyCenterPos = _blScript.GetActuallyCenterPos();
            // Dock blocks are shown at 35% scale.
            blockObject.transform.localScale = Vector3.one *  0.35f;
            blockObject.transform.DOKill();
            blockObject.SetActive(true);
            // The start position is offset by (i-1)*3 on x: slot 0 starts 3 units left of its
            // anchor, slot 1 on it, slot 2 3 units right, and the tween below slides each onto its
            // anchor over 0.2 s.
            blockObject.transform.position = new Vector3(bottomAnchorObjects[i].position.x + (i-1)*3, bottomAnchorObjects[i].position.y, blockObject.transform.position.z);

            // The middle slot already sits on its anchor and docks at once; the last slot's tween
            // completion also ends the spawning state, so IsSpawning stays true for about 0.2 s.
            if (i != 1)
            {
                if (i == bottomBlocIds.Count - 1)
                {
                    blockObject.transform.DOMoveX(bottomAnchorObjects[i].position.x, 0.2f).OnComplete(() =>
                    {
                        _isSpawning = false;
                        _blScript.isOnDock = true;
                    });
                }
                else {
                    blockObject.transform.DOMoveX(bottomAnchorObjects[i].position.x, 0.2f).OnComplete(() =>
                    {
                        _blScript.isOnDock = true;
                    });
                }
            }
            else
            {
                _blScript.isOnDock = true;
            }
            isbreakOutRuleTwoTime = true;
        }

        // The grid check runs only after all three slots are placed, and the set is then saved so
        // a restart restores it.
        GameManager.instance.CheckAvailbleSlot(false);



        SaveBottomBlock();
    }

    /// <summary>
    /// Both position lists are cleared first because the search refills them; the returned value is
    /// a dock slot index, not a block id.
    /// </summary>
    public int ShowBestSugestion()
    {
        _listPosToShowSugestion.Clear();
        GameManager.instance.gridManager._listPosToShowSugestion.Clear();
        int id = FindBestBlockOnBottomForSuggestion();
        if(id >= 0)
        {
            GameManager.instance.ShowSugestionForBlock(_listPosToShowSugestion, recommendSprite);
        }
        
        return id;
    }

    /// <summary>
    /// Scores each active dock block with the grid manager and ranks those whose first component is
    /// above 0. Returns the winning dock slot index, which is 0 both when slot 0 wins and when no
    /// block qualifies.
    /// </summary>
    public int FindBestBlockOnBottomForSuggestion()
    {
        int id = -1;
        List<Vector3Int> listIdBlockAndMark = new List<Vector3Int>();
        List<int> listBlockObjectId = new List<int>(); 
        for (int i = 0; i < bottomBlockObjects.Count; i++)
        {
            if (bottomBlockObjects[i].activeSelf)
            {
                Vector2Int countCanClearOffset = GameManager.instance.gridManager.CheckBlockCanDropAndClear_All(bottomBlockObjects[i].GetComponent<Block>(), false, true);
                if (countCanClearOffset.x > 0)
                {
                    listIdBlockAndMark.Add(new Vector3Int(bottomBlockObjects[i].GetComponent<Block>().blockId, countCanClearOffset.x, countCanClearOffset.y));
                    listBlockObjectId.Add(i);
                }
            }
        }
        // One pass moves the entry with the largest y to the front by comparing each entry with
        // the current front; for example y values 2, 5, 3 leave 5 at the front after the swap at
        // index 1.
        if (listIdBlockAndMark.Count > 1)
        {
            for (int i = 0; i < listIdBlockAndMark.Count; i++)
            {
                if (listIdBlockAndMark[i].y > listIdBlockAndMark[0].y)
                {
                    Vector3Int oldList = listIdBlockAndMark[0];
                    listIdBlockAndMark[0] = listIdBlockAndMark[i];
                    listIdBlockAndMark[i] = oldList;

                    int oldIdInx = listBlockObjectId[0];
                    listBlockObjectId[0] = listBlockObjectId[i];
                    listBlockObjectId[i] = oldIdInx;
                }
            }
        }

        // Among entries sharing that y, the smallest z is moved to the front and earlier entries
        // win ties; dock indexes are swapped alongside so both lists stay aligned.
        for (int i = 0; i < listIdBlockAndMark.Count; i++)
        {
            if (listIdBlockAndMark[i].y == listIdBlockAndMark[0].y)
            {
                if (listIdBlockAndMark[i].z < listIdBlockAndMark[0].z)
                {
                    Vector3Int oldList = listIdBlockAndMark[0];
                    listIdBlockAndMark[0] = listIdBlockAndMark[i];
                    listIdBlockAndMark[i] = oldList;

                    int oldIdInx = listBlockObjectId[0];
                    listBlockObjectId[0] = listBlockObjectId[i];
                    listBlockObjectId[i] = oldIdInx;
                }
            }
        }

        if (listIdBlockAndMark.Count > 0)
        {
            id = listIdBlockAndMark[0].x;
        }
        bool isbreakCombo = false;
        if (id > 0)
        {
            _listPosToShowSugestion.Clear();
            // Each grid entry is expected as positions "a,b|a,b|" then a newline then "id-y-z";
            // only the first entry matching the winner's id, y and z is used, which isbreakCombo
            // enforces. Example: "2,3|2,4|\n7-5-1" adds (2,3) and (2,4) when block 7 won with y 5
            // and z 1.
            foreach (var data in GameManager.instance.gridManager._listPosToShowSugestion)
            {
                string[] id_border = data.Split('\n');
                if (id_border.Length > 1)
                {
                    string[] id_border_Mark_x_y = id_border[1].Split('-');
                    if (int.Parse(id_border_Mark_x_y[0]) == id)
                    {
                        if (int.Parse(id_border_Mark_x_y[1]) == listIdBlockAndMark[0].y)
                        {
                            if (int.Parse(id_border_Mark_x_y[2]) == listIdBlockAndMark[0].z && !isbreakCombo)
                            {
                                isbreakCombo = true;
                                string[] vs = id_border[0].Split('|');
                                for (int i = 0; i < vs.Length; i++)
                                {
                                    if (!string.IsNullOrEmpty(vs[i]))
                                    {
                                        string[] posStr = vs[i].Split(',');
                                        _listPosToShowSugestion.Add(new Vector2(float.Parse(posStr[0]), float.Parse(posStr[1])));
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }
        int numBlockMark = 0;
        if(listBlockObjectId.Count > 0)
        {
            numBlockMark = listBlockObjectId[0];
        }


        return numBlockMark;
    }

    /// <summary>
    /// Returns a random id among configured shapes that the grid reports room for, checked against
    /// each template found by name under the pool.
    /// </summary>
    private int FindBlockCanDropOnBoard()
    {
        int resultId = 1;
        List<int> listIdBlock = new List<int>();
        for (int i = 0; i < blockConfig_Data.Count; i++)
        {
            if (GameManager.instance.gridManager.CheckAvailbleSlotForBlock(GameManager.instance.objectPool.transform.Find(blockConfig_Data[i].id.ToString()).GetComponent<Block>(), new List<Vector2>()))
            {
                listIdBlock.Add(blockConfig_Data[i].id);
            }
        }

        resultId = listIdBlock[Random.Range(0, listIdBlock.Count)];
        return resultId;
    }


    /// <summary>
    /// Same ranking as the dock search but over every configured shape not already in this set,
    /// using its pooled template; returns the block id, or -1 when no shape scores above 0. Here
    /// every grid entry that matches adds its positions, not only the first.
    /// </summary>
    public int FindBestFitBlock()
    {
        int id = -1;
        List<Vector3Int> listIdBlockAndMark = new List<Vector3Int>();
        for (int i = 0; i < blockConfig_Data.Count; i++)
        {
            if (bottomBlocIds.IndexOf(blockConfig_Data[i].id) < 0)
            {
                Vector2Int countCanClearOffset = GameManager.instance.gridManager.CheckBlockCanDropAndClear_All(GameManager.instance.objectPool.OnlyGetBlock(blockConfig_Data[i].id.ToString()).GetComponent<Block>(), true, false);
                if (countCanClearOffset.x > 0)
                {
                    listIdBlockAndMark.Add(new Vector3Int(blockConfig_Data[i].id, countCanClearOffset.x, countCanClearOffset.y));
                }
            }
        }


        List<Vector3Int> listIdBlockAndMarkSort = new List<Vector3Int>();
        for (int i = 0; i < listIdBlockAndMark.Count; i++)
        {
            listIdBlockAndMarkSort.Add(listIdBlockAndMark[i]);
        }
        if (listIdBlockAndMarkSort.Count > 1)
        {
            for (int i = 0; i < listIdBlockAndMarkSort.Count; i++)
            {                
                if (listIdBlockAndMarkSort[i].y > listIdBlockAndMarkSort[0].y) {
                    Vector3Int oldList = listIdBlockAndMarkSort[0];
                    listIdBlockAndMarkSort[0] = listIdBlockAndMarkSort[i];
                    listIdBlockAndMarkSort[i] = oldList;
                }
            }
        }


        for (int i = 0; i < listIdBlockAndMarkSort.Count; i++)
        {
            if(listIdBlockAndMarkSort[i].y == listIdBlockAndMarkSort[0].y)
            {
                if(listIdBlockAndMarkSort[i].z < listIdBlockAndMarkSort[0].z)
                {
                    Vector3Int oldList = listIdBlockAndMarkSort[0];
                    listIdBlockAndMarkSort[0] = listIdBlockAndMarkSort[i];
                    listIdBlockAndMarkSort[i] = oldList;
                }
            }
        }

        if (listIdBlockAndMarkSort.Count > 0)
        {
            id = listIdBlockAndMarkSort[0].x;
        }


        //Show Gid
        if (id > 0)
        {
            _listPosToShowSugestion.Clear();
            foreach (var data in GameManager.instance.gridManager._listPosToShowSugestion)
            {
                string[] id_border = data.Split('\n');
                if (id_border.Length > 1)
                {
                    string[] id_border_Mark_x_y = id_border[1].Split('-');
                    if (int.Parse(id_border_Mark_x_y[0]) == id)
                    {
                        if (int.Parse(id_border_Mark_x_y[1]) == listIdBlockAndMarkSort[0].y)
                        {
                            if (int.Parse(id_border_Mark_x_y[2]) == listIdBlockAndMarkSort[0].z)
                            {
                                string[] vs = id_border[0].Split('|');
                                for (int i = 0; i < vs.Length; i++)
                                {
                                    if (!string.IsNullOrEmpty(vs[i]))
                                    {
                                        string[] posStr = vs[i].Split(',');
                                        _listPosToShowSugestion.Add(new Vector2(float.Parse(posStr[0]), float.Parse(posStr[1])));
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        return id;
    }
    /// <summary>
    /// Returns a block id for dock position _pos (1 Left, 2 Mid, 3 Right) from the first loop entry
    /// whose start..end range holds spawnCount; any other _pos uses group 0. Example: spawnCount 4,
    /// an entry with start 1, end 10 and Left "2,5": position 1 picks group 2 or 5, then a random
    /// id from that group.
    /// </summary>
    public int RuleFilter(int _pos = 0)
    {
       
        int idGroup = 0;
        for (int i = 0; i < loopConfig_Data.Count; i++)
        {
            if (spawnCount >= loopConfig_Data[i].start)
            {
                if (spawnCount <= loopConfig_Data[i].end)
                {
                    int indexTab = 0;
                    if (_pos == 1)
                    {
                        idGroup = Random.Range(0, loopConfig_Data[i].left.Count);
                        indexTab = int.Parse(loopConfig_Data[i].left[idGroup]);
                    }
                    else if (_pos == 2)
                    {
                        idGroup = Random.Range(0, loopConfig_Data[i].mid.Count);
                        indexTab = int.Parse(loopConfig_Data[i].mid[idGroup]);
                    }
                    else if (_pos == 3)
                    {
                        idGroup = Random.Range(0, loopConfig_Data[i].right.Count);
                        indexTab = int.Parse(loopConfig_Data[i].right[idGroup]);
                    }
                    idGroup = Random.Range(0, groupConfig_Data[indexTab].blockIds.Count);
                    idGroup = int.Parse(groupConfig_Data[indexTab].blockIds[idGroup]);
                    return idGroup;
                }
            }
            else
            {
                // An entry whose start is still ahead of spawnCount and whose end is -1 rewinds
                // spawnCount to its repeat value and retries; with repeat 5, later refills count
                // up from 5 again. Entries are checked in list order, so this only happens when no
                // earlier entry returned.
                if(loopConfig_Data[i].end == -1)
                {
                    spawnCount = loopConfig_Data[i].repeat;
                    return idGroup = RuleFilter(_pos);
                }
            }
        }

        // Returns 0 when no entry matches and none rewinds.
        return idGroup;
    }

    /// <summary>
    /// Creates one pooled template per configured shape from blockSample, keeping only the element
    /// children the config lists.
    /// </summary>
    public void GenBlockToPool()
    {
        for (int i = 0; i < blockConfig_Data.Count; i++)
        {
            Transform bl = Instantiate(blockSample);
            bl.parent = GameManager.instance.objectPool.transform;
            List<string> removelist = new List<string>();
            bl.GetComponent<Block>().localPosOfBlockElements = new Vector2[blockConfig_Data[i].elementNames.Count];
            int idLocalPos = 0;
            // Kept children are read in child order and their names parsed as "x|y" into local
            // positions, so a child named "1|-1" becomes (1,-1); names to remove are collected
            // first and destroyed after the loop so the child indexes stay valid while looping.
            for (int j = 0; j < bl.childCount; j++)
            {
                if (blockConfig_Data[i].elementNames.IndexOf(bl.GetChild(j).name) < 0)
                {
                    removelist.Add(bl.GetChild(j).name);

                }
                else
                {
                    string[] splitted = bl.GetChild(j).name.Split('|');
                    bl.GetComponent<Block>().localPosOfBlockElements[idLocalPos] = new Vector2(float.Parse(splitted[0]), float.Parse(splitted[1]));
                    idLocalPos++;
                }
            }
            for (int j = 0; j < removelist.Count; j++)
            {
                
                Destroy(bl.Find(removelist[j]).gameObject);
            }
            // Naming the template by its id lets FindBlockCanDropOnBoard find it with
            // Transform.Find on the id string.
            bl.name = blockConfig_Data[i].id.ToString();
            bl.GetComponent<Block>().blockId = blockConfig_Data[i].id;
        }
    }

    /// <summary>
    /// Rebuilds a dock from saved id strings, stopping at the first empty entry; no best-fit search
    /// or rule lookup runs, but spawnCount still advances.
    /// </summary>
    public void SpawnBottomBlocks(string[] _blockArray)
    {
        _isSpawning = true;

        bottomBlockObjects.Clear();
        for (int i = 0; i < bottomBlocIds.Count; i++)
        {
            bottomBlocIds[i] = 0;
        }

        spawnCount++;
        GameManager.instance.soundManager.PlayBlockSpawnFly();

        for (int i = 0; i < _blockArray.Length; i++)
        {
            if (string.IsNullOrEmpty(_blockArray[i]))
                break;
            int id = int.Parse(_blockArray[i]);
            bottomBlocIds[i] = id;
            GameObject blockObject = GameManager.instance.objectPool.GetObject(id.ToString());
            Block _blScript = blockObject.GetComponent<Block>();
            _blScript.ClearListPos();
            _blScript.ResetToDefault();
            int spriteRandomIndex = Random.Range(1, spriteArray.Length);
            // Tutorial blocks always use sprite 1.
            if(GameManager.instance.isTutorial)
            {
                spriteRandomIndex = 1;
            }
            foreach (Transform item in blockObject.transform)
            {
                item.GetComponent<SpriteRenderer>().sprite = spriteArray[spriteRandomIndex];
                item.GetComponent<BlockElement>().SpriteId = spriteRandomIndex;
            }

            _blScript.isOnDock = false;

            blockObject.SetActive(false);


            #region -> Block Rotate
            if (_listBlockRotatable.IndexOf(id) >= 0)
            {
                _blScript.RandomRotateBlock();
            }
            #endregion

            _blScript.ReduceBlockOpacity(1f);

            bottomBlockObjects.Add(blockObject);
            _blScript.anchorPoint = bottomAnchorObjects[i];
            Vector3 actuallyCenterPos = _blScript.GetActuallyCenterPos();
            blockObject.transform.localScale = Vector3.one *  0.35f;
            blockObject.transform.DOKill();
            blockObject.SetActive(true);
            blockObject.transform.position = new Vector3(bottomAnchorObjects[i].position.x + (i - 1) * 3, bottomAnchorObjects[i].position.y, blockObject.transform.position.z);

            if (i != 1)
            {
                if (i == _blockArray.Length - 1)
                {
                    blockObject.transform.DOMoveX(bottomAnchorObjects[i].position.x, 0.2f).OnComplete(() =>
                    {
                        _isSpawning = false;
                        _blScript.isOnDock = true;
                    });
                }
                else
                {
                    blockObject.transform.DOMoveX(bottomAnchorObjects[i].position.x, 0.2f).OnComplete(() =>
                    {
                        _blScript.isOnDock = true;
                    });
                }
            }
            else
            {
                // When the middle slot is the last entry, spawning ends at once since it has no
                // tween.
                if (i == _blockArray.Length - 1)
                {
                    _isSpawning = false;
                }
                _blScript.isOnDock = true;
            }
        }

        // Slots the player had already used before saving are hidden again; the list holds dock
        // slot indexes.
        for (int i = 0; i < GameManager.instance.controllerManager.listUsedBlockId.Count; i++)
        {
            bottomBlockObjects[GameManager.instance.controllerManager.listUsedBlockId[i]].SetActive(false);
        }


        if (GameManager.instance.isTutorial)
        {
            GameManager.instance.uiManager.ShowTutoritalHand(GameManager.instance.currentTutnum);
        }

        SaveBottomBlock();
    }


    public GameObject PickBlockWithId(int _id)
    {
        return bottomBlockObjects[_id];
    }

    public int GetBottomBlocksCount()
    {
        return bottomBlockObjects.Count;
    }


    /// <summary>
    /// Returns the index of the first sprite whose name contains the given text, or -1 when none
    /// does.
    /// </summary>
    public int ConvertSpriteNameToId(string _spriteName)
    {
        int id = -1;
        for (int i = 0; i < spriteArray.Length; i++)
        {
            if (spriteArray[i].name.Contains(_spriteName))
            {
                id = i;
                break;
            }
        }
        return id;
    }

    /// <summary>
    /// Also erases both saved strings, so the next LoadBottomBlock returns false and Init generates
    /// a new set.
    /// </summary>
    public void ClearBottomBlock()
    {
        for (int i = 0; i < bottomBlockObjects.Count; i++)
        {
            bottomBlockObjects[i].gameObject.SetActive(false);
        }
        PlayerPrefs.SetString(ConstantKey.CURRENT_BOTTOM_BLOCK, string.Empty);
        PlayerPrefs.SetString(ConstantKey.CURRENT_USED_BOTTOM_BLOCK, string.Empty);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Hides only; the saved dock state is kept for LoadBottomBlock.
    /// </summary>
    public void JustHideBottomBlocks()
    {
        for (int i = 0; i < bottomBlockObjects.Count; i++)
        {
            bottomBlockObjects[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Saves ids as "id,id,id," and used dock indexes as "i,"; LoadBottomBlock trims or skips the
    /// trailing commas.
    /// </summary>
    public void SaveBottomBlock()
    {
        string currentBottomBlock = string.Empty;
        for (int i = 0; i < bottomBlocIds.Count; i++)
        {
            currentBottomBlock += bottomBlocIds[i].ToString() + ",";
        }
        PlayerPrefs.SetString(ConstantKey.CURRENT_BOTTOM_BLOCK, currentBottomBlock);

        string usedBottomBlock = string.Empty;
        for (int i = 0; i < GameManager.instance.controllerManager.listUsedBlockId.Count; i++)
        {
            usedBottomBlock += GameManager.instance.controllerManager.listUsedBlockId[i].ToString() + ",";
        }
        PlayerPrefs.SetString(ConstantKey.CURRENT_USED_BOTTOM_BLOCK, usedBottomBlock);
        PlayerPrefs.Save();
    }

    public bool LoadBottomBlock()
    {
        GameManager.instance.controllerManager.listUsedBlockId.Clear();
        // The trailing comma is trimmed so "4,9,12," splits into three ids.
        string currentBottomBlock = PlayerPrefs.GetString(ConstantKey.CURRENT_BOTTOM_BLOCK, string.Empty).TrimEnd(',');
        string[] blockArray = currentBottomBlock.Split(',');
      
        // An empty save or more than three ids means there is nothing to restore.
        if (blockArray.Length <= 0 || string.IsNullOrEmpty(currentBottomBlock) || blockArray.Length > 3)
            return false;


        string[] usedBlockArray = PlayerPrefs.GetString(ConstantKey.CURRENT_USED_BOTTOM_BLOCK, string.Empty).Trim().Split(',');

        for (int i = 0; i < usedBlockArray.Length; i++)
        {
            // Empty pieces left by the trailing comma and -1 entries are skipped.
            if (!string.IsNullOrEmpty(usedBlockArray[i]) && usedBlockArray[i] != "-1")
            {
                GameManager.instance.controllerManager.listUsedBlockId.Add(int.Parse(usedBlockArray[i]));
            }
        }

        // The length counts the empty piece after the trailing comma, so "0,1,2," gives four
        // parts: a dock whose three slots were all used is not restored and the used list is
        // cleared.
        if (usedBlockArray.Length > 3)
        {
            GameManager.instance.controllerManager.listUsedBlockId.Clear();
            return false;
        }
        SpawnBottomBlocks(blockArray);

        return true;
    }
}
