/*
 * Runs a square puzzle board where each swipe slides leveled buildings toward one edge and merges
 * equal neighbors into the next level. InitBoard clones a template tile and a template building,
 * links every tile to its four neighbors, and fills a pool of size*size buildings. RentBuilding
 * and TurnInBuilding move buildings between that idle pool and the in-play list. A swipe goes
 * through MoveTileDirection and MoveTile, which move buildings with tweens and collect merge
 * points; Respawn then frees consumed buildings, spawns new ones, adds the score and records a
 * snapshot. Snapshots and their scores drive undo, and GameDataManager stores them as strings
 * between sessions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayBoardController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and nulled in OnDestroy, so other components reach the board through it only
    /// while this object is alive.
    /// </summary>
    public static PlayBoardController _sharedInstance;

    private GameObject _tileAnchor;
    private GameObject _buildingAnchor;
    /// <summary>
    /// Scene template tile. InitBoard reuses it as tile [0][0] and clones the rest from it, which
    /// is why DestroyBoard skips it instead of destroying it.
    /// </summary>
    private GameObject _baseTile;
    /// <summary>
    /// Scene template building. InitBoard reuses it as the first pooled building and clones the
    /// others from it, so DestroyBoard keeps it and resets it to level 0.
    /// </summary>
    private GameObject _baseBuilding;

    private int _mapSize;
    /// <summary>
    /// Counts every one-tile slide and every merge made by MoveTile. Only SetMoveCount resets it.
    /// </summary>
    private int _moveCount;
    private int _maxLevel;
    private int _currentMaxLevel;
    private int _score;
    /// <summary>
    /// Merge points from the current swipe, each worth the pre-merge level times 5. Respawn adds
    /// them to _score and then zeroes them.
    /// </summary>
    private int _matchingScore;
    /// <summary>
    /// Grid indexed [i][j]. i grows toward Right and shrinks toward Left, and j grows toward Upper
    /// and shrinks toward Lower, matching the neighbor links set in InitBoard.
    /// </summary>
    private List<List<TileController>> _tileList = new List<List<TileController>>();
    /// <summary>
    /// Idle pool. RentBuilding always takes the entry at index 0, and TurnInBuilding appends to the
    /// end.
    /// </summary>
    private List<BuildingController> _buildingList = new List<BuildingController>();
    /// <summary>
    /// Buildings currently rented onto the board. This includes buildings a merge has set to level
    /// 0, which stay here until Respawn, UndoPlayBoard or RegenerateBoard returns them.
    /// </summary>
    private List<BuildingController> _lendBuildingList = new List<BuildingController>();

    /// <summary>
    /// Undo history. Each entry lists size*size levels in i-major order (flat index i*size + j),
    /// with 0 for an empty tile. The last entry is the current board, and SaveCurrentBuildingState
    /// keeps at most 25 entries.
    /// </summary>
    private List<List<int>> _prevBuildingIndexList = new List<List<int>>();
    /// <summary>
    /// Parallel to _prevBuildingIndexList: entry k is the score that belongs to snapshot k, and
    /// both lists are always trimmed together.
    /// </summary>
    private List<int> _prevScoreList = new List<int>();

    //Gimmick
    private GameObject _snowEffectObj;
    /// <summary>
    /// The edge a swipe pushes buildings toward. It is also the key for each tile's neighbor links.
    /// </summary>
    public enum Direction
    {
        Upper,
        Left,
        Right,
        Lower,
        None
    }

    //Constants
    private const float _tileWidth = 1.87f;
    /// <summary>
    /// Grid steps. Moving one step along i or along j shifts a tile by half of each value on both
    /// axes, which gives the diamond layout computed in InitBoard.
    /// </summary>
    private const float _tileHeight = 1.42f;

    //Sounds
    private bool _isMergeSound = false;
    


    /// <summary>
    /// Finds child objects by fixed paths, so those children must exist under this transform. It
    /// then reloads the saved undo history, where '/' separates snapshots and '-' separates the
    /// levels inside one snapshot.
    /// </summary>
    private void Awake()
    {
        _sharedInstance = GetComponent<PlayBoardController>();

        _baseTile = transform.Find("TileAnchor/Tile").gameObject;
        _maxLevel = 10;

        _tileAnchor = transform.Find("TileAnchor").gameObject;
        _buildingAnchor = transform.Find("BuildingAnchor").gameObject;
        _baseBuilding = transform.Find("BuildingAnchor/Building").gameObject;

        string undoData = GameDataManager.GetSharedInstance().GetUndoData();
        Debug.Log(undoData);
        // Parsing runs only when the split gives more than one piece. An empty string, or a single
        // snapshot with no '/', loads nothing, and empty pieces left by trailing separators are
        // skipped. For example, "2-0-0-1/3-0-0-0" becomes two lists of four levels.
        string[] rowArray = undoData.Split('/');
        if (rowArray.Length > 1)
        {
            for (int row = 0; row < rowArray.Length; row++)
            {
                if (string.IsNullOrEmpty(rowArray[row]))
                    continue;

                string[] columnArray = rowArray[row].Split('-');
                List<int> intList = new List<int>();
                for (int column = 0; column < columnArray.Length; column++)
                {
                    if (string.IsNullOrEmpty(columnArray[column]))
                        continue;

                    intList.Add(int.Parse(columnArray[column]));
                }

                _prevBuildingIndexList.Add(intList);
            }
        }

        string prevScoreData = GameDataManager.GetSharedInstance().GetPrevScoreData();
        // Scores follow the same rule: there must be at least one '-'. "0-12" loads [0, 12], but a
        // lone "12" loads nothing.
        string[] splitScore = prevScoreData.Split('-');
        if (splitScore.Length > 1)
        {
            for (int i = 0; i < splitScore.Length; i++)
            {
                if (string.IsNullOrEmpty(splitScore[i]))
                    continue;

                _prevScoreList.Add(int.Parse(splitScore[i]));
            }
        }

        // Undo and continue read a snapshot and its score by the same index. A count mismatch
        // therefore throws both lists away rather than pairing a board with the wrong score.
        if (_prevBuildingIndexList.Count != _prevScoreList.Count)
        {
            Debug.Log("No Matching");
            _prevBuildingIndexList.Clear();
            _prevScoreList.Clear();
        }

        _snowEffectObj = transform.Find("SnowEnvironment").gameObject;

        
    }

    // Start is called before the first frame update
    void Start()
    {
        // Shows the snow effect only under the SantaVill theme. PlaySceneManager's instance must
        // already exist when Start runs.
        _snowEffectObj.SetActive(PlaySceneManager._sharedInstance.GetTheme() == PlaySceneManager.Theme.SantaVill);
    }

    private void OnDestroy()
    {
        _sharedInstance = null;
    }

    public int GetMapSize()
    {
        return _mapSize;
    }

    /// <summary>
    /// Empties the board so InitBoard can build it again. Cloned tiles and buildings are destroyed,
    /// while the two templates are kept: the tile is cleared and the building is set to level 0,
    /// since InitBoard reuses both. The undo history and scores are cleared as well.
    /// </summary>
    public void DestroyBoard()
    {
        for (int i = _tileList.Count - 1; i >= 0; i--)
        {
            for (int j = _tileList[i].Count - 1; j >= 0; j--)
            {
                if (_tileList[i][j].gameObject != _baseTile)
                    Destroy(_tileList[i][j].gameObject);
            }
            _tileList[i].Clear();
        }

        for (int i = _buildingList.Count - 1; i >= 0; i--)
        {
            if (_buildingList[i].gameObject != _baseBuilding)
                Destroy(_buildingList[i].gameObject);
        }

        for (int i = _lendBuildingList.Count - 1; i >= 0; i--)
        {
            if (_lendBuildingList[i].gameObject != _baseBuilding)
                Destroy(_lendBuildingList[i].gameObject);
        }

        _tileList.Clear();
        _buildingList.Clear();
        _lendBuildingList.Clear();
        _prevBuildingIndexList.Clear();
        _prevScoreList.Clear();
        _baseTile.GetComponent<TileController>().SetBuilding(null);
        _baseBuilding.GetComponent<BuildingController>().SetLevelImmediate(0);
    }

    /// <summary>
    /// Builds a size×size board. Tiles and buildings are appended to the lists, so the board must
    /// be empty first, either on a fresh object or after DestroyBoard. A size of 5 shrinks both
    /// anchors; every other size uses scale 1.
    /// </summary>
    public void InitBoard(int size)
    {
        _mapSize = size;
        _score = 0;
        _matchingScore = 0;
        if(_mapSize == 5)
        {
            _tileAnchor.transform.localScale = new Vector3(0.795f, 0.795f, 0.795f);
            _buildingAnchor.transform.localScale = new Vector3(0.795f, 0.795f, 0.795f);
        }
        else
        {
            _tileAnchor.transform.localScale = Vector3.one;
            _buildingAnchor.transform.localScale = Vector3.one;
        }

        for (int i = 0; i < size; i++)
        {
            List<TileController> tileRow = new List<TileController>();
            for (int j = 0; j < size; j++)
            {
                GameObject obj = (i == 0 && j == 0) ? _baseTile : Instantiate(_baseTile);
                obj.name = "Tile_" + i + "_" + j;
                obj.transform.SetParent(_baseTile.transform.parent);
                obj.transform.localScale = _baseTile.transform.localScale;

                // Trace for size 4, i=1, j=2: posX = -1.87 + 0.935 = -0.935, posY = -2.84 + 1.42 +
                // 0.71 = -0.71, and z = -29 + 1 + 8 = -20. The z term gives each tile its own
                // depth.
                float posX = (j * 0.5f * (-1* _tileWidth)); //Column
                float posY = (size * 0.5f * (-1 * _tileHeight));

                obj.transform.localPosition = new Vector3(posX + (i * _tileWidth * 0.5f), posY + (j * _tileHeight * 0.5f) + (i * _tileHeight * 0.5f), -29 + i + j * size);

                tileRow.Add(obj.GetComponent<TileController>());
            }
            _tileList.Add(tileRow);
        }

        // Edge tiles get no link on their outer side. The loops in MoveTile, CheckMovable and
        // SortBuilding treat a null neighbor as the end of a line.
        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                TileController tile = _tileList[i][j];

                
                if(j + 1 < size)
                {
                    tile.SetNearbyTile(Direction.Upper, _tileList[i][j + 1]);
                }
                if(i - 1 >= 0)
                {
                    tile.SetNearbyTile(Direction.Left, _tileList[i - 1][j]);
                }
                if(i + 1 < size)
                {
                    tile.SetNearbyTile(Direction.Right, _tileList[i + 1][j]);
                }
                if(j - 1 >= 0)
                {
                    tile.SetNearbyTile(Direction.Lower, _tileList[i][j - 1]);
                }
            }
        }

        Debug.Log(GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex);
        int ageIndex;
        // The special ad mode forces age 6 and the China ad mode forces age 7, taking priority
        // over the selected age. Most methods below repeat this same choice.
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
            ageIndex = 6;
        else if(GameDataManager.GetSharedInstance().GetChinaAdPlay())
            ageIndex = 7;
        else
            ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;

        // The pool holds size*size buildings, one per tile, so a completely full board rents every
        // one of them. Idle buildings are parked at local x 20, away from the grid.
        for (int i = 0; i < size * size; i++)
        {
            GameObject obj = (i == 0) ? _baseBuilding : Instantiate(_baseBuilding);
            obj.transform.SetParent(_baseBuilding.transform.parent);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(20.0f, 0.0f, 0.0f);

            // Pooled buildings get their theme from the month on the local clock, separately from
            // the snow effect chosen in Start.
            if ((DateTime.Now.Month == 11 || DateTime.Now.Month == 12 || DateTime.Now.Month == 1))
                obj.GetComponent<BuildingController>().SetTheme(PlaySceneManager.Theme.SantaVill);
            else
                obj.GetComponent<BuildingController>().SetTheme(PlaySceneManager.Theme.Normal);

            obj.GetComponent<BuildingController>().SetAge(ageIndex);
            _buildingList.Add(obj.GetComponent<BuildingController>());
        }

        Debug.Log("Undo Data : " + _prevBuildingIndexList.Count);
        // More than one stored snapshot counts as an unfinished game, so the continue prompt opens
        // after 0.5 s. Otherwise the history is cleared, two starting buildings are placed, and
        // the first snapshot is recorded so undo has a base to return to.
        if (_prevBuildingIndexList.Count > 1)
        {
            SetOnContinuePopUpUI(ageIndex, 0.5f);
        }
        else
        {
            _prevBuildingIndexList.Clear();
            _prevScoreList.Clear();

            if (GameDataManager.GetSharedInstance().GetIsFirstPlay())
            {
                // On first play, two level-2 buildings go to [1][2] and [3][2], which requires a
                // size of at least 4. In later games, age 0 starts with two random level-2
                // buildings and every other age with two level-1 buildings.
                FixedConstructBuilding(1, 2, 2);
                FixedConstructBuilding(3, 2, 2);
            }
            else
            {
                if (ageIndex == 0)
                {
                    RandomConstructBuilding(2);
                    RandomConstructBuilding(2);
                }
                else
                {
                    RandomConstructBuilding(1);
                    RandomConstructBuilding(1);
                }
            }

            
            SaveCurrentBuildingState();
        }
    }

    private void SetOnContinuePopUpUI(int ageIndex, float delay)
    {
        StartCoroutine(DelayContinuePopup(ageIndex, delay));
    }

    /// <summary>
    /// Waits, then opens a localized confirm popup. The first callback, passed with the yes label,
    /// restores the saved game; the second starts a fresh one.
    /// </summary>
    private IEnumerator DelayContinuePopup(int ageIndex, float delay)
    {
        yield return new WaitForSeconds(delay);
        PopupUIController._sharedInstance.SetOnPopupUI(LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Caution_Title"), 
            LocalizationManager.GetSharedInstance().GetLocalizedString("Pop_Caution_Continue"),
            "Button_Yes",
            "Button_No", 
            () =>
            {
                for (int i = 0; i < _mapSize * _mapSize; i++)
                {
                    // Rebuilds the board from the last snapshot. Flat index k maps to [k / size][k
                    // % size], the reverse of SaveCurrentBuildingState; for example, with size 4,
                    // k=6 maps to [1][2]. In age 0 a level-1 entry is raised to 2.
                    int buildingLevel = _prevBuildingIndexList[_prevBuildingIndexList.Count - 1][i];
                    if (buildingLevel > 0)
                    {
                        if (ageIndex == 0 && buildingLevel == 1)//Stone Age + LV1
                        {
                            buildingLevel = 2;
                        }
                        _tileList[i / _mapSize][i % _mapSize].SetBuilding(RentBuilding(buildingLevel), true);
                    }
                }

                // Restores the score that goes with the restored snapshot. The Clear item is
                // enabled only if CheckPossibleClearItem finds a reason for it.
                _score = _prevScoreList[_prevScoreList.Count - 1];
                PlaySceneUIController._sharedInstance.SetScore(_score);
                PlaySceneUIController._sharedInstance.SetItemButtonInteractable(PlaySceneUIController.ItemType.Undo, true);
                PlaySceneUIController._sharedInstance.SetItemButtonInteractable(PlaySceneUIController.ItemType.LevelUp, true);
                PlaySceneUIController._sharedInstance.SetItemButtonInteractable(PlaySceneUIController.ItemType.Clear, CheckPossibleClearItem());
            },
            () =>
            {
                // Declining throws away the saved history and starts the same way as InitBoard's
                // fresh path, ending with a first snapshot.
                _prevBuildingIndexList.Clear();
                _prevScoreList.Clear();

                if (GameDataManager.GetSharedInstance().GetIsFirstPlay())
                {
                    FixedConstructBuilding(1, 2, 2);
                    FixedConstructBuilding(3, 2, 2);
                }
                else
                {
                    if (ageIndex == 0)
                    {
                        RandomConstructBuilding(2);
                        RandomConstructBuilding(2);
                    }
                    else
                    {
                        RandomConstructBuilding(1);
                        RandomConstructBuilding(1);
                    }
                }

                SaveCurrentBuildingState();
            }
            );

    }

    /// <summary>
    /// Passes the age to every tile. The board must already be built, because the loop runs over
    /// _mapSize.
    /// </summary>
    public void SetTileAge(int ageIndex)
    {
        for (int i = 0; i < _mapSize; i++)
        {
            for (int j = 0; j < _mapSize; j++)
            {
                _tileList[i][j].SetAgeIndex(ageIndex);
            }
        }
    }

    public void RandomConstructBuilding(int level)
    {
        int ageIndex;
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
            ageIndex = 6;
        else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
            ageIndex = 7;
        else
            ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;

        // Empty tiles are encoded as i + j*size, which is column-major unlike the snapshots, and
        // decoded back as [idx % size][idx / size]. For size 4, i=3 and j=1 gives 7, and 7 decodes
        // back to [3][1]. On a full board this logs and returns without renting anything.
        List<int> emptyList = new List<int>();
        for (int i = 0; i < _mapSize; i++)
        {
            for (int j = 0; j < _mapSize; j++)
            {
                if (_tileList[i][j]._building == null)
                {
                    emptyList.Add(i + j * _mapSize);
                }
            }
        }
        
        if (emptyList.Count == 0)
        {
            Debug.Log("No Empty");
            return;
        }

        int emptyIndex = emptyList[UnityEngine.Random.Range(0, emptyList.Count)];
        BuildingController newBuilding = RentBuilding(level);
        _tileList[emptyIndex % _mapSize][emptyIndex / _mapSize].SetBuilding(newBuilding, true);
        
        // The new building grows from scale 0 to 1 over 0.1 s with an overshoot ease.
        newBuilding.transform.localScale = Vector3.zero;
        iTween.ScaleTo(newBuilding.gameObject,
            iTween.Hash("scale", Vector3.one,
            "time", 0.1f,
            "easetype", iTween.EaseType.easeOutBack.ToString()));
        // The unlock index stores the highest level reached in this age minus 1. It is raised and
        // saved only when the new level goes past it; for example, spawning level 2 when the index
        // is 0 sets it to 1.
        if (GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] < level -1)
        {
            GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] = level - 1;
            GameDataManager.GetSharedInstance().SaveData(false);
        }
    }

    /// <summary>
    /// Works like RandomConstructBuilding, but with the tile given directly as [row][column] and no
    /// check that the tile is empty.
    /// </summary>
    public void FixedConstructBuilding(int row, int column, int level)
    {
        int ageIndex;
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
            ageIndex = 6;
        else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
            ageIndex = 7;
        else
            ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;

        BuildingController newBuilding = RentBuilding(level);
        
        _tileList[row][column].SetBuilding(newBuilding, true);

        newBuilding.transform.localScale = Vector3.zero;
        iTween.ScaleTo(newBuilding.gameObject,
            iTween.Hash("scale", Vector3.one,
            "time", 0.1f,
            "easetype", iTween.EaseType.easeOutBack.ToString()));
        if (GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] < level -1)
        {
            GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] = level - 1;
            GameDataManager.GetSharedInstance().SaveData(false);
        }

    }

    public int GetMoveCount()
    {
        return _moveCount;
    }

    public void SetMoveCount(int count)
    {
        _moveCount = count;
    }

    /// <summary>
    /// Closes a turn. It clears every rented building's merge flag and target, returns the
    /// buildings a merge left at level 0, spawns new buildings, banks the score and records a
    /// snapshot for undo.
    /// </summary>
    public void Respawn(int level)
    {
        // The loop runs backward because TurnInBuilding removes entries from _lendBuildingList
        // while it iterates.
        for (int i = _lendBuildingList.Count - 1; i >= 0; i--)
        {
            _lendBuildingList[i].SetIsMerged(false);
			_lendBuildingList[i]._targetTile = null;
            if(_lendBuildingList[i].GetLevel() == 0)
            {
                TurnInBuilding(_lendBuildingList[i]);
            }
            else
            {
                continue;
            }
        }
        
        RandomConstructBuilding(level);
        if(_mapSize == 5)
        {
            // Random.Range(0, 100) returns 0–99. Values below 90 give level 1 (90 of 100 draws)
            // and the rest give level 2, so a 5×5 board gets a second spawn each turn.
            int spawnLv = UnityEngine.Random.Range(0, 100) < 90 ? 1 : 2;
            RandomConstructBuilding(spawnLv);
        }

        // For example, merging two level-3 buildings leaves _matchingScore at 15, and a respawn at
        // level 1 then adds 15 + 2 = 17 to the score.
        _score += _matchingScore + level * 2;
        _matchingScore = 0;
        
        SaveCurrentBuildingState();
    }

    public int GetCurrentScore()
    {
        return _score;
    }

    /// <summary>
    /// Returns true as soon as the rented set holds both a level-1 or level-2 building and one at
    /// level 3 or higher. It returns false on an empty board.
    /// </summary>
    public bool CheckPossibleClearItem()
    {
        bool isLevel12 = false;
        bool isLevelHigher = false;
        for (int i = 0; i < _lendBuildingList.Count; i++)
        {
            if(_lendBuildingList[i].GetLevel() == 1 || _lendBuildingList[i].GetLevel() == 2)
            {
                isLevel12 = true;
            }

            if(_lendBuildingList[i].GetLevel() >= 3)
            {
                isLevelHigher = true;
            }

            if(isLevel12 && isLevelHigher)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Each line starts at the edge being pushed toward, and MoveTile then recurses away from it.
    /// Buildings nearest the wall therefore settle first, and the ones behind can slide up to them
    /// or merge with them. Upper starts at [i][size-1], Lower at [i][0], Left at [0][i] and Right
    /// at [size-1][i]. Direction.None moves nothing.
    /// </summary>
    public void MoveTileDirection(Direction dir)
    {
        switch (dir)
        {
            case Direction.Upper:
                for (int i = 0; i < _mapSize; i++)
                {
                    MoveTile(dir, _tileList[i][_mapSize - 1]); 
                }
                break;
            case Direction.Left:
                for (int i = 0; i < _mapSize; i++)
                {
                    MoveTile(dir, _tileList[0][i]);
                }
                break;
            case Direction.Right:
                for (int i = 0; i < _mapSize; i++)
                {
                    MoveTile(dir, _tileList[_mapSize - 1][i]);
                }
                break;
            case Direction.Lower:
                for (int i = 0; i < _mapSize; i++)
                {
                    MoveTile(dir, _tileList[i][0]);
                }
                break;
        }
    }

    /// <summary>
    /// Handles one tile and then calls itself on the next tile back from the edge. It stops when
    /// that neighbor is null, so the recursion depth equals the line length.
    /// </summary>
    private void MoveTile(Direction dir, TileController tile)
    {
        int ageIndex;
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
            ageIndex = 6;
        else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
            ageIndex = 7;
        else
            ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;

        if (tile != null)
        {
            TileController buildingTile = tile;
            BuildingController building = buildingTile._building;
            bool isMerged = false;
            if (building != null)
            {
                // The building steps forward while the next tile is empty, updating its target at
                // each step. It stops at the edge, at a building it cannot merge with, or right
                // after one merge.
                while (buildingTile.GetNearbyTile(dir) != null)
                {

                    if (buildingTile.GetNearbyTile(dir)._building == null)
                    {
                        _moveCount++;
                        building._targetTile = buildingTile.GetNearbyTile(dir);
                    }
                    else if (building.GetLevel() > 0 && building.GetLevel() == buildingTile.GetNearbyTile(dir)._building.GetLevel() && building.GetLevel() < Constants._ageBuildingCount[ageIndex])
                    {

                        // A merge needs a level above 0, so buildings already consumed never
                        // merge. Both buildings must share a level that is still below the age's
                        // top level, and neither may have merged already this swipe. The flag set
                        // here blocks any second merge.
                        if (building.GetIsMerged() == false && buildingTile.GetNearbyTile(dir)._building.GetIsMerged() == false)
                        {
                            _moveCount++;
                            building.SetIsMerged(true);
                            // Points use the level before the increment: two level-3 buildings add
                            // 15.
                            _matchingScore += building.GetLevel() * 5;
                            PlusOneLevel(building);
                            building._targetTile = buildingTile.GetNearbyTile(dir);
                            // The absorbed building drops to level 0 but stays rented and visible
                            // in place until Respawn returns it to the pool.
                            buildingTile.GetNearbyTile(dir)._building.SetLevel(0);
                            isMerged = true;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }

                    buildingTile = buildingTile.GetNearbyTile(dir);
                }

                // The board is updated only if the building moved. Its old tile is emptied first,
                // then the target tile takes the moving building, replacing any absorbed one, and
                // the tween starts.
                if (building._targetTile != null)
                {
                    tile._building = null;
                    building._targetTile.SetBuilding(building, false);
                    StartCoroutine(TransferCoroutine(building, isMerged));
                }
            }

            // Continues with the tile one step away from the pushed edge, opposite to dir.
            switch (dir)
            {
                case Direction.Upper:
                    MoveTile(dir, tile.GetNearbyTile(Direction.Lower));
                    break;
                case Direction.Left:
                    MoveTile(dir, tile.GetNearbyTile(Direction.Right));
                    break;
                case Direction.Right:
                    MoveTile(dir, tile.GetNearbyTile(Direction.Left));
                    break;
                case Direction.Lower:
                    MoveTile(dir, tile.GetNearbyTile(Direction.Upper));
                    break;
            }
        }
    }

    /// <summary>
    /// Tweens the building to its target over 0.1 s and waits 0.15 s so the move finishes before
    /// ApplyLevel shows the new level and the top-level effects are updated.
    /// </summary>
    private IEnumerator TransferCoroutine(BuildingController building, bool isMerged)
    {

        int selectedAgeIndex;
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
            selectedAgeIndex = 6;
        else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
            selectedAgeIndex = 7;
        else
            selectedAgeIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;

        Vector3 localPos = building._targetTile.transform.localPosition;
        iTween.MoveTo(building.gameObject,
            iTween.Hash("position", localPos,
            "time", 0.1f,
            "islocal", true,
            "easetype", iTween.EaseType.linear.ToString()));

        yield return new WaitForSeconds(0.15f);

        building.ApplyLevel();

        // A top-level building gets an age-specific effect: in special ad play it is always the
        // pyramid effect; otherwise age 5 gets the blackhole, age 6 the pyramid, and other ages
        // the wonder effect. Below the top level the effects are switched off.
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
        {
            if (building.GetLevel() == Constants._ageBuildingCount[selectedAgeIndex])
            {
                building.SetOnOffPyramidEffect(true);
            }
            else
            {
                building.SetOnOffWonderEffect(false);
                building.SetOnOffBlackhole(false);
            }
        }
        else
        {
            if (building.GetLevel() == Constants._ageBuildingCount[selectedAgeIndex])
            {
                if (selectedAgeIndex == 5)
                {
                    building.SetOnOffBlackhole(true);
                }
                else if (selectedAgeIndex == 6)
                {
                    building.SetOnOffPyramidEffect(true);
                }
                else
                {
                    building.SetOnOffWonderEffect(true);
                }
            }
            else
            {
                building.SetOnOffWonderEffect(false);
                building.SetOnOffBlackhole(false);
                building.SetOnOffPyramidEffect(false);
            }
        }

        if (isMerged)
        {
            // Only merges get the pop animation, and the match sound also depends on
            // _isMergeSound.
            StartCoroutine(BuildingPopAnimationCoroutine(building));

            if (_isMergeSound == false)
            {
                AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SFX/match", 1.0f);
                
            }
        }
    }

    /// <summary>
    /// Scales the building up to 1.15 over 0.05 s, then back to 1 over the next 0.05 s.
    /// </summary>
    private IEnumerator BuildingPopAnimationCoroutine(BuildingController building)
    {
        iTween.ScaleTo(building.gameObject,
            iTween.Hash("scale", new Vector3(1.15f, 1.15f, 1.15f),
            "time", 0.05f,
            "easeType", iTween.EaseType.easeOutQuad.ToString()));

        yield return new WaitForSeconds(0.05f);

        iTween.ScaleTo(building.gameObject,
            iTween.Hash("scale", Vector3.one,
            "time", 0.05f,
            "easeType", iTween.EaseType.easeInQuad.ToString()));
    }

    /// <summary>
    /// Both directions on an axis share one scan, so Upper and Lower give the same answer, as do
    /// Left and Right. A line counts as movable if any of its tiles is empty or if two neighbors
    /// share a level below the age's top level. For example, a column of 2,2,3,4 returns true at
    /// the first pair. When size is 1 the scan never runs and the result is false.
    /// </summary>
    public bool CheckMovable(Direction dir)
    {
        int ageIndex;
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
            ageIndex = 6;
        else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
            ageIndex = 7;
        else
            ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;


        switch (dir)
        {
            case Direction.Upper:
            case Direction.Lower:
                for (int i = 0; i < _mapSize; i++)
                {
                    TileController tile = _tileList[i][0];
                    while (tile.GetNearbyTile(Direction.Upper) != null)
                    {
                        if (tile.GetBuilding() == null)
                        {
                            return true;
                        }

                        if (tile.GetNearbyTile(Direction.Upper).GetBuilding() != null)
                            if (tile.GetBuilding().GetLevel() < Constants._ageBuildingCount[ageIndex])
                                if (tile.GetBuilding().GetLevel() == tile.GetNearbyTile(Direction.Upper).GetBuilding().GetLevel())
                                    return true;

                        tile = tile.GetNearbyTile(Direction.Upper);

                        if (tile.GetBuilding() == null)
                        {
                            return true;
                        }
                    }
                }
                break;
            case Direction.Left:
            case Direction.Right:
                for (int i = 0; i < _mapSize; i++)
                {
                    TileController tile = _tileList[0][i];
                    while (tile.GetNearbyTile(Direction.Right) != null)
                    {
                        if (tile.GetBuilding() == null)
                        {
                            return true;
                        }

                        if (tile.GetNearbyTile(Direction.Right).GetBuilding() != null)
                            if (tile.GetBuilding().GetLevel() < Constants._ageBuildingCount[ageIndex])
                                if (tile.GetBuilding().GetLevel() == tile.GetNearbyTile(Direction.Right).GetBuilding().GetLevel())
                                    return true;

                        tile = tile.GetNearbyTile(Direction.Right);

                        if (tile.GetBuilding() == null)
                        {
                            return true;
                        }
                    }
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Takes the first idle building, moves it to the rented list and sets its level without
    /// animation. It then sets the top-level effect using the same age rule as TransferCoroutine.
    /// The tile link is left to the caller.
    /// </summary>
    private BuildingController RentBuilding(int level)
    {
        BuildingController building = _buildingList[0];
        _buildingList.Remove(building);
        _lendBuildingList.Add(building);
        building.SetLevelImmediate(level);

        int ageIndex;
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
            ageIndex = 6;
        else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
            ageIndex = 7;
        else
            ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;

        if (level == Constants._ageBuildingCount[ageIndex])
        {
            if (ageIndex == 5)
                building.SetOnOffBlackhole(true);
            else if(ageIndex == 6)
            {
                building.SetOnOffPyramidEffect(true);
            }
            else
                building.SetOnOffWonderEffect(true);
        }
        else
        {
            building.SetOnOffWonderEffect(false);
            building.SetOnOffBlackhole(false);
            building.SetOnOffPyramidEffect(false);
        }

        return building;
    }

    /// <summary>
    /// Resets the building, parks it at local x 20 and returns it to the end of the idle pool. It
    /// does not touch any tile that still points at it, so callers clear that link themselves, as
    /// ClearLevel1_Level2 and UndoPlayBoard do.
    /// </summary>
    private void TurnInBuilding(BuildingController building)
    {
        building.SetLevelImmediate(0);
        building.SetOnOffWonderEffect(false);
        building.SetOnOffBlackhole(false);
        building.transform.localPosition = new Vector3(20.0f, 0.0f, 0.0f);
        building.SetIsMerged(false);
		building._targetTile = null;
        _lendBuildingList.Remove(building);
        _buildingList.Add(building);
    }

    /// <summary>
    /// Restarts play on the current grid for the given age. Every building returns to the pool, all
    /// pooled buildings get the new age and theme, all tiles are emptied, and two starting
    /// buildings are placed using the same level rule as InitBoard.
    /// </summary>
    public void RegenerateBoard(int ageIndex)
    {
        _score = 0;
        for (int i = _lendBuildingList.Count - 1; i >= 0; i--)
        {
            TurnInBuilding(_lendBuildingList[i]);
        }

        for (int i = 0; i < _buildingList.Count; i++)
        {
            _buildingList[i].SetLevelImmediate(0);
            _buildingList[i].SetAge(ageIndex);

            if ((DateTime.Now.Month == 11 || DateTime.Now.Month == 12 || DateTime.Now.Month == 1))
                _buildingList[i].SetTheme(PlaySceneManager.Theme.SantaVill);
            else
                _buildingList[i].SetTheme(PlaySceneManager.Theme.Normal);
        }

        for (int i = 0; i < _mapSize; i++)
        {
            for (int j = 0; j < _mapSize; j++)
            {
                _tileList[i][j].SetBuilding(null);
            }
        }

        
        if (ageIndex == 0)
        {
            RandomConstructBuilding(2);
            RandomConstructBuilding(2);
        }
        else
        {
            RandomConstructBuilding(1);
            RandomConstructBuilding(1);
        }

        // Clearing after the spawns and before the save leaves the fresh board as the only
        // snapshot, so undo cannot go back past the restart.
        _prevBuildingIndexList.Clear();
        _prevScoreList.Clear();
        SaveCurrentBuildingState();

        _currentMaxLevel = 0;
    }

    public void ClearPrevData()
    {
        _prevBuildingIndexList.Clear();
        _prevScoreList.Clear();
    }

    /// <summary>
    /// Removes every level-1 and level-2 building from its tile and the pool list, walking backward
    /// as TurnInBuilding removes entries, then records a snapshot so the clear can be undone.
    /// </summary>
    public void ClearLevel1_Level2()
    {
        for (int i = _lendBuildingList.Count - 1; i >= 0; i--)
        {
            if (_lendBuildingList[i].GetLevel() == 1 || _lendBuildingList[i].GetLevel() == 2)
            {
                _lendBuildingList[i]._tile.SetBuilding(null);
                TurnInBuilding(_lendBuildingList[i]);
            }
        }

        SaveCurrentBuildingState();
    }

    /// <summary>
    /// Sorts rented buildings by level and places them highest first, starting at [size-1][size-1]
    /// and snaking: Left along the top row, down one tile, then Right, and so on. For size 3 the
    /// order is [2][2],[1][2],[0][2],[0][1],[1][1],[2][1],[2][0]. No snapshot is recorded here.
    /// </summary>
    public void SortBuilding()
    {
        TileController tile = _tileList[_mapSize - 1][_mapSize - 1];
        Direction nextDir = Direction.Left;
        _lendBuildingList.Sort((BuildingController x, BuildingController y) => {
            return x.GetLevel().CompareTo(y.GetLevel());
        });

        // Every building is detached from its tile before any is placed, so a placement never
        // lands on a tile that still holds an unmoved building.
        for (int i = _lendBuildingList.Count - 1; i >= 0; i--)
        {
            _lendBuildingList[i]._tile.SetBuilding(null);
        }

        for (int i = _lendBuildingList.Count - 1; i >= 0; i--)
        {
            tile.SetBuilding(_lendBuildingList[i], true);
            StartCoroutine(BuildingPopAnimationCoroutine(_lendBuildingList[i]));

            TileController nextTile = tile.GetNearbyTile(nextDir);
            if (nextTile == null)
            {
                if (nextDir == Direction.Left)
                {
                    nextDir = Direction.Lower;
                    tile = tile.GetNearbyTile(nextDir);
                    nextDir = Direction.Right;
                }
                else if (nextDir == Direction.Right)
                {
                    nextDir = Direction.Lower;
                    tile = tile.GetNearbyTile(nextDir);
                    nextDir = Direction.Left;
                }
            }
            else
            {
                tile = nextTile;
            }
        }
    }

    /// <summary>
    /// Shades the board for the level-up item. With isOn, only eligible buildings stay white and
    /// everything else turns gray; turning it off returns every tile and building to white.
    /// </summary>
    public void SetOnOffPlusItemBoard(bool isOn)
    {
        int ageIndex;
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
            ageIndex = 6;
        else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
            ageIndex = 7;
        else
            ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;
        if (isOn)
        {
            for (int i = 0; i < _mapSize; i++)
            {
                for (int j = 0; j < _mapSize; j++)
                {
                    if(_tileList[i][j].GetBuilding() != null)
                    {
                        Transform pyramid = _tileList[i][j].GetBuilding().CheckPyramid();
                        // A building is eligible if its level is at least 1, below the top level
                        // minus 1, and below the highest level reached, which is the unlock index
                        // plus 1. With a top level of 10 and a best of 6, levels 1–5 stay white.
                        if (_tileList[i][j].GetBuilding().GetLevel() > 0 && _tileList[i][j].GetBuilding().GetLevel() < Constants._ageBuildingCount[ageIndex] - 1 && _tileList[i][j].GetBuilding().GetLevel() < GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] + 1)
                        {
                            _tileList[i][j].SetTileColor(Color.white);
                            _tileList[i][j].GetBuilding().SetBuildingColor(Color.white);
                        }
                        else
                        {
                            if(pyramid != null)
                            {
                                for (int index = 0; index < 2; index++)
                                {
                                    // Gray buildings that have a pyramid also get their first two
                                    // particle systems stopped and its sprite grayed; the off
                                    // branch plays them again. The pyramid must have at least two
                                    // ParticleSystem children.
                                    pyramid.GetComponentsInChildren<ParticleSystem>()[index].Stop();
                                }
                                pyramid.GetComponentInChildren<SpriteRenderer>().color = Color.gray;
                            }
                            _tileList[i][j].SetTileColor(Color.gray);
                            _tileList[i][j].GetBuilding().SetBuildingColor(Color.gray);
                        }
                    }
                    else
                    {
                        _tileList[i][j].SetTileColor(Color.gray);
                    }

                    
                }
            }
        }
        else
        {
            for (int i = 0; i < _mapSize; i++)
            {
                for (int j = 0; j < _mapSize; j++)
                {
                    if (_tileList[i][j].GetBuilding() != null)
                    {
                        Transform pyramid = _tileList[i][j].GetBuilding().CheckPyramid();
                        if (pyramid != null)
                        {
                            for (int index = 0; index < 2; index++)
                            {
                                pyramid.GetComponentsInChildren<ParticleSystem>()[index].Play();
                            }
                            pyramid.GetComponentInChildren<SpriteRenderer>().color = Color.white;
                        }
                        _tileList[i][j].SetTileColor(Color.white);
                        _tileList[i][j].GetBuilding().SetBuildingColor(Color.white);
                    }
                    else
                    {
                        _tileList[i][j].SetTileColor(Color.white);
                    }
                   
                }
            }
        }
    }

    /// <summary>
    /// Raises the building one level and then updates saved progress, next-age unlocks, camera
    /// zoom, analytics, age missions and the building info button, in that order.
    /// </summary>
    public void PlusOneLevel(BuildingController building)
    {
        building.SetLevel(building.GetLevel() + 1);
        bool isUnlockNewAgeCondition = false;
        int ageIndex;
        if (GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
            ageIndex = 6;
        else if (GameDataManager.GetSharedInstance().GetChinaAdPlay())
            ageIndex = 7;
        else
            ageIndex = GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex;
        // Progress changes only on a new best level for this age. Reaching the top level also
        // unlocks the next age, unless this is the last age or the next one is already open.
        if (GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] < building.GetLevel() - 1)
        {
            GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] = building.GetLevel() - 1;
            if (building.GetLevel() == Constants._ageBuildingCount[ageIndex] && ageIndex < Constants._ageCount - 1)
            {
                if (GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[ageIndex + 1] == false)
                {
                    GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[ageIndex + 1] = true;
                    GameDataManager.GetSharedInstance().SetIsUnlockNewAge(ageIndex + 1, true);
                    isUnlockNewAgeCondition = true;
                    PlaySceneUIController._sharedInstance.SetAgeUnlockNoti();
                    // The unlock popup opens 3 s later.
                    StartCoroutine(DelayOpenUnlockNewAgePopup());
                }
            }
            GameDataManager.GetSharedInstance().SaveData(false);
            
        }

        // _currentMaxLevel is the highest level this game. The camera zooms on each new top-level
        // building.
        if (building.GetLevel() > _currentMaxLevel)
        {
            _currentMaxLevel = building.GetLevel();
            if(_currentMaxLevel == Constants._ageBuildingCount[ageIndex])
                PlaySceneManager._sharedInstance.SetZoom(building.transform, !isUnlockNewAgeCondition);
            // Age 0 reports the first time this game reaches level 3, 5, 7 or 9.
            if (ageIndex == 0)
            {
                if (_currentMaxLevel == 3)
                {
                    MinimalJson.JsonObject valueJson = new MinimalJson.JsonObject();
                    valueJson.set("level", 3);
                    NAnalytics.GetSharedInstance().Set("stone_age_building", valueJson);
                }
                else if (_currentMaxLevel == 5)
                {
                    MinimalJson.JsonObject valueJson = new MinimalJson.JsonObject();
                    valueJson.set("level", 5);
                    NAnalytics.GetSharedInstance().Set("stone_age_building", valueJson);
                }
                else if (_currentMaxLevel == 7)
                {
                    MinimalJson.JsonObject valueJson = new MinimalJson.JsonObject();
                    valueJson.set("level", 7);
                    NAnalytics.GetSharedInstance().Set("stone_age_building", valueJson);
                }
                else if (_currentMaxLevel == 9)
                {
                    MinimalJson.JsonObject valueJson = new MinimalJson.JsonObject();
                    valueJson.set("level", 9);
                    NAnalytics.GetSharedInstance().Set("stone_age_building", valueJson);
                }
            }
        }
        else
        {
            // Reaching the top level again without setting a new game maximum still zooms. In age
            // 0 or 1 it also starts a mission check, as long as the age it would unlock is still
            // locked.
            if(building.GetLevel() == Constants._ageBuildingCount[ageIndex])
            {
                PlaySceneManager._sharedInstance.SetZoom(building.transform, false);
                Debug.Log("selectedAge = " + ageIndex);
                switch (ageIndex)
                {
                    case 0:
                        if(!GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[6])
                            StartCoroutine(CheckEgyptAgeMission(ageIndex, building));
                        break;
                    case 1:
                        if (!GameDataManager.GetSharedInstance()._playerStat._isAgeUnlock[7])
                            StartCoroutine(CheckChinaAgeMission(ageIndex, building));
                        break;
                }
                
            }
        }

        // The number of levels unlocked beyond the count held in _currentUnlockBuildingCount;
        // the building info button shows its new mark while it is above 0.
        int newUnlockCount = GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] - GameDataManager.GetSharedInstance()._currentUnlockBuildingCount[ageIndex];
        // The button receives the highest level reached (unlock index + 1), the age's top level
        // and the new-unlock count.
        PlaySceneUIController._sharedInstance.SetBuildingInfoButton(GameDataManager.GetSharedInstance()._playerStat._unlockBuildingIndex[ageIndex] + 1, Constants._ageBuildingCount[ageIndex], newUnlockCount);
    }

    /// <summary>
    /// After 3 s, the popup opens with the selected age index, even when ad play forces a different
    /// age.
    /// </summary>
    private IEnumerator DelayOpenUnlockNewAgePopup()
    {
        yield return new WaitForSeconds(3.0f);
        UnlockNewAgeUIController._sharedInstance.SetOnUI(GameDataManager.GetSharedInstance()._playerStat._selectedAgeIndex);
    }

    /// <summary>
    /// Slides both anchors together to local x -4.06 or back to 0 over 0.3 s, which keeps tiles and
    /// buildings aligned.
    /// </summary>
    public void SetOnOffAgeSelectMode(bool isOn)
    {
        if (isOn)
        {
            iTween.MoveTo(_buildingAnchor,
                iTween.Hash("x", -4.06f,
                "time", 0.3f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInOutQuad.ToString()));

            iTween.MoveTo(_tileAnchor,
                iTween.Hash("x", -4.06f,
                "time", 0.3f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInOutQuad.ToString()));
        }
        else
        {
            iTween.MoveTo(_buildingAnchor,
                iTween.Hash("x", 0,
                "time", 0.3f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInOutQuad.ToString()));

            iTween.MoveTo(_tileAnchor,
                iTween.Hash("x", 0,
                "time", 0.3f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInOutQuad.ToString()));
        }
    }

    public int GetCurrentMaxLevel()
    {
        return _currentMaxLevel;
    }

    /// <summary>
    /// Appends the current levels in i-major order along with the score. Once the list exceeds 25
    /// the oldest pair is dropped, so a 26th save leaves 25 entries.
    /// </summary>
    public void SaveCurrentBuildingState()
    {
        List<int> currentList = new List<int>();

        for (int i = 0; i < _mapSize; i++)
        {
            for (int j = 0; j < _mapSize; j++)
            {
                if (_tileList[i][j].GetBuilding() == null)
                    currentList.Add(0);
                else
                    currentList.Add(_tileList[i][j].GetBuilding().GetLevel());
            }
        }
        _prevBuildingIndexList.Add(currentList);
        _prevScoreList.Add(_score);

        if(_prevBuildingIndexList.Count > 25)
        {
            _prevBuildingIndexList.RemoveAt(0);
            _prevScoreList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Needs at least two snapshots. The last one is the current board, so the one before it is
    /// restored with its score and the last is dropped.
    /// </summary>
    public void UndoPlayBoard()
    {
        // At least two snapshots are required. For example, with history [A,B,C] and scores
        // [0,10,25], B is rebuilt, the history becomes [A,B] and the score becomes 10.
        if(_prevBuildingIndexList.Count - 2 >= 0)
        {
            for (int i = 0; i < _mapSize; i++)
            {
                for (int j = 0; j < _mapSize; j++)
                {
                    // Every rented building that sits on a tile is returned and its tile emptied
                    // before the older board is rebuilt from the pool.
                    if (_tileList[i][j].GetBuilding() != null)
                    {
                        TurnInBuilding(_tileList[i][j].GetBuilding());
                        _tileList[i][j].SetBuilding(null);
                    }
                }
            }

            for (int i = 0; i < _mapSize * _mapSize; i++)
            {
                int buildingLevel = _prevBuildingIndexList[_prevBuildingIndexList.Count - 2][i];
                if (buildingLevel > 0)
                {
                    _tileList[i / _mapSize][i % _mapSize].SetBuilding(RentBuilding(buildingLevel), true);
                }
            }

            _prevBuildingIndexList.RemoveAt(_prevBuildingIndexList.Count - 1);
            _prevScoreList.RemoveAt(_prevScoreList.Count - 1);
            _score = _prevScoreList[_prevScoreList.Count - 1];
        }
    }

    public int GetPrevStateCount()
    {
        return _prevBuildingIndexList.Count;
    }

    public void PlayClearAction()
    {
        List<int> lendIndexList = new List<int>();
        for (int i = 0; i < _lendBuildingList.Count; i++)
        {
            lendIndexList.Insert(UnityEngine.Random.Range(0, lendIndexList.Count), i);
        }        

        // Fires the firework effect 0.3 s later through ClearAction.
        StartCoroutine(ClearAction(0.3f));
    }

    /// <summary>
    /// After 3 s, counts top-level buildings on the board if this mission is still open. The second
    /// one found marks the mission cleared and toggles its UI; later finds do not retrigger it.
    /// </summary>
    IEnumerator CheckEgyptAgeMission(int ageIndex, BuildingController building)
    {
        yield return new WaitForSeconds(3.0f);

        int missionBuildingCount = 0;
        if (ageIndex == 0 && GameDataManager.GetSharedInstance().GetEgyptMission1Clear() == 0)
        {
            for (int i = 0; i < _mapSize; i++)
            {
                for (int j = 0; j < _mapSize; j++)
                {
                    if (_tileList[i][j].GetBuilding() != null && _tileList[i][j].GetBuilding().GetLevel() == Constants._ageBuildingCount[ageIndex])
                    {
                        missionBuildingCount++;
                        if (missionBuildingCount == 2)
                        {
                            Debug.Log("!!");
                            GameDataManager.GetSharedInstance().SetEgyptMission1Clear(1);
                            PlaySceneUIController._sharedInstance.SetOnOffEgyptSelectUI();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same check as CheckEgyptAgeMission, but for age 1 and its own mission flag and UI.
    /// </summary>
    IEnumerator CheckChinaAgeMission(int ageIndex, BuildingController building)
    {
        yield return new WaitForSeconds(3.0f);

        int missionBuildingCount = 0;
        if (ageIndex == 1 && GameDataManager.GetSharedInstance().GetChinaMission1Clear() == 0)
        {
            for (int i = 0; i < _mapSize; i++)
            {
                for (int j = 0; j < _mapSize; j++)
                {
                    if (_tileList[i][j].GetBuilding() != null && _tileList[i][j].GetBuilding().GetLevel() == Constants._ageBuildingCount[ageIndex])
                    {
                        missionBuildingCount++;
                        if (missionBuildingCount == 2)
                        {
                            GameDataManager.GetSharedInstance().SetChinaMission1Clear(1);
                            PlaySceneUIController._sharedInstance.SetOnOffChinaSelectUI();
                        }
                    }
                }
            }
        }
    }

    IEnumerator ClearAction(float delay)
    {
        yield return new WaitForSeconds(delay);
        EffectManager._sharedInstance.PlayFireWork();

    }

    

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Writes the history as levels joined by '-' and snapshots joined by '/', and the scores
    /// joined by '-'. For example, snapshots 2,0,0,1 and 3,0,0,0 with scores 0 and 12 give
    /// "2-0-0-1/3-0-0-0" and "0-12", which Awake reads back. Only the last 25 entries are written.
    /// </summary>
    public void SavePrevTileData()
    {
        string saveUndoState = string.Empty;
        string savePrevScore = string.Empty;

        int startIndex = 0;
        if (_prevBuildingIndexList.Count > 25)
            startIndex = _prevBuildingIndexList.Count - 25;
        
        for (int i = startIndex; i < _prevBuildingIndexList.Count; i++)
        {
            for (int j = 0; j < _prevBuildingIndexList[i].Count; j++)
            {
                saveUndoState += _prevBuildingIndexList[i][j];
                if (j < _prevBuildingIndexList[i].Count - 1)
                {
                    saveUndoState += "-";
                }
            }

            if (i < _prevBuildingIndexList.Count - 1)
            {
                saveUndoState += "/";
            }
        }

        if (_prevScoreList.Count > 25)
            startIndex = _prevScoreList.Count - 25;

        for (int i = startIndex; i < _prevScoreList.Count; i++)
        {
            savePrevScore += _prevScoreList[i];
            if (i < _prevScoreList.Count - 1)
            {
                savePrevScore += "-";
            }
        }

        GameDataManager.GetSharedInstance().SetUndoData(saveUndoState);
        GameDataManager.GetSharedInstance().SetPrevScoreData(savePrevScore);
    }
    
    /// <summary>
    /// Saves the undo history whenever the app is paused, so a later session can offer to continue.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Debug.Log("Save Data");
            SavePrevTileData();
        }
    }

    
}
